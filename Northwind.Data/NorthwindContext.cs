using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using Northwind.Data.DTO;

namespace Northwind.Data
{
    /// <summary>
    /// LINQ to SQL context of the Northwind database; the tables are mapped by the XML mapping
    /// source that ContextFactory loads.
    /// </summary>
    public class NorthwindContext : System.Data.Linq.DataContext
    {
        public NorthwindContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public Table<Customer> Customers
        {
            get { return GetTable<Customer>(); }
        }
    }
}
