/*
 * Reads and writes Territories rows through BaseBLL, keyed by the text TerritoryID, which the
 * caller supplies on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class TerritoriesBLL : BaseBLL<Territories>
    {
        public TerritoriesBLL() : base("TerritoryID") { }
    }
}
