/*
 * Reads and writes Orders rows through BaseBLL, keyed by the int OrderID, which the database
 * assigns on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class OrdersBLL : BaseBLL<Orders>
    {
        public OrdersBLL() : base("OrderID") { }
    }
}
