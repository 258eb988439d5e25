/*
 * Checks that the data context's mapping ties Customer to the dbo.Customers table, with CustomerID
 * as its single identity member.
 */
using Northwind.Data;
using Northwind.Data.DTO;
using Xunit;

namespace Northwind.Tests
{
    public class MappingTests
    {
        [Fact]
        public void ContextMapsCustomerToItsTable()
        {
            var table = ContextFactory.CreateDataContext().Mapping.GetTable(typeof(Customer));
            Assert.Equal("dbo.Customers", table.TableName);
            Assert.Equal("CustomerID", Assert.Single(table.RowType.IdentityMembers).Name);
        }
    }
}
