/*
 * Reads and writes Region rows through BaseBLL, keyed by the int RegionID, which the database
 * assigns on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class RegionBLL : BaseBLL<Region>
    {
        public RegionBLL() : base("RegionID") { }
    }
}
