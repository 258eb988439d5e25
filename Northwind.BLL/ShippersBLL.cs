/*
 * Reads and writes Shippers rows through BaseBLL, keyed by the int ShipperID, which the database
 * assigns on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class ShippersBLL : BaseBLL<Shippers>
    {
        public ShippersBLL() : base("ShipperID") { }
    }
}
