/*
 * Runs each table web service through a logged-in Browser and checks the JSON replies. Call finds
 * the handler type from the table name and builds the method name from the verb, the table and a
 * suffix. The theory is one ordered sequence per table: later steps use the ids and rows saved by
 * earlier ones. The facts check search escaping, a passed-in total, and saves that fail.
 */
using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Northwind.Web.Service;
using Xunit;

namespace Northwind.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so the shared database rows of one
    /// test are not touched by another.
    /// </summary>
    [Collection("database")]
    public class TableServiceTests
    {
        readonly Browser browser = Browser.LoggedIn();
        string table;

        /// <summary>
        /// The handler is built fresh for each call, and the method name joins verb, table and
        /// suffix: for Region, Call("Get", "s") sends method=GetRegions and Call("Get",
        /// "&amp;id=5") sends method=GetRegion&amp;id=5.
        /// </summary>
        JToken Call(string method, string args)
        {
            IHttpHandler service = (IHttpHandler)Activator.CreateInstance(typeof(CheckCode).Assembly.GetType("Northwind.Web.Service." + table + "Service"));
            return JToken.Parse(browser.Call(service, "method=" + method + table + args));
        }

        static string Data(JToken data)
        {
            return "&data=" + Uri.EscapeDataString(data.ToString(Formatting.None));
        }

        /// <summary>
        /// Each table service as its user runs it: save several rows, save a new one, get it, search
        /// for it, list, save a row changed (only the changed fields are written), delete.
        /// </summary>
        [Theory]
        [InlineData("Customers", "CustomerID", "CustomerID", "ContactName", "'CompanyName':'Web Co','City':'Oslo'", "WCA", "0")]
        [InlineData("Employees", "EmployeeID", "LastName", "City", "'FirstName':'Web','BirthDate':'1980-05-06T00:00:00'", "WebEmpA", "WebEmpC")]
        [InlineData("Orders", "OrderID", "CustomerID", "ShipCity", "'OrderDate':'2026-12-01T10:30:00','Freight':32.38,'ShipVia':2", "WOA", "WOC")]
        [InlineData("Products", "ProductID", "ProductName", "QuantityPerUnit", "'UnitPrice':9.5,'UnitsInStock':3,'Discontinued':true", "WebProdA", "WebProdC")]
        [InlineData("Region", "RegionID", "RegionDescription", "RegionDescription", "", "WebRegionA", "WebRegionC")]
        [InlineData("Shippers", "ShipperID", "CompanyName", "Phone", "'Phone':'555-0100'", "WebShipA", "WebShipC")]
        [InlineData("Territories", "TerritoryID", "TerritoryID", "TerritoryDescription", "'TerritoryDescription':'Web','RegionID':1", "WTA", "0")]
        public void TableServiceJobs(string table, string key, string filter, string change, string extra, string a, string c)
        {
            this.table = table;
            // Builds one row: when the key is also the filter field (Customers, Territories) the
            // key is the given text, otherwise it is 0. For Employees with "WebEmpA", that gives
            // EmployeeID 0 and LastName "WebEmpA".
            Func<string, JObject> row = value =>
            {
                JObject data = JObject.Parse("{" + extra + "}");
                data[key] = key == filter ? (JToken)value : 0;
                data[filter] = value;
                return data;
            };
            // Rows a and a+"x" both match a search for a, which is why the search below expects a
            // total of 2; a successful batch save replies with an empty token.
            Assert.Empty(Call("Save", "s" + Data(new JArray(row(a), row(a + "x")))));

            JToken id = Call("Save", Data(row(c)))["Id"];
            Assert.Equal(c, (string)Call("Get", "&id=" + id)[filter]);

            // One row per page, sorted by key descending, but the total still counts every match.
            JToken page = Call("Search", "s&key=" + a + "&pageIndex=1&pageSize=1&sortField=" + key + "&sortOrder=desc");
            Assert.Equal(2, (int)page["total"]);
            JToken rowA = Assert.Single(page["data"]);
            Assert.Equal(a, (string)rowA[filter]);
            Assert.Contains(Call("Get", "s"), r => (string)r[key] == (string)id);

            JToken idA = rowA[key];
            // Only the key and the changed field are sent, and the reply must carry the same id
            // back.
            Assert.Equal(idA, Call("Save", Data(new JObject { { key, idA }, { change, "Changed" } }))["Id"], JToken.EqualityComparer);
            JToken stored = Call("Get", "&id=" + idA);
            Assert.Equal("Changed", (string)stored[change]);
            // Every other field written by the first save must still hold its value, so a partial
            // save must leave unsent fields alone.
            foreach (JProperty property in row(a).Properties().Where(p => p.Name != change && p.Name != key))
                Assert.True(JToken.DeepEquals(property.Value, stored[property.Name]), property.Name + " was " + stored[property.Name]);

            // Delete takes a comma-separated id list; afterwards a Get by id replies with an error
            // object instead of a row.
            Assert.Empty(Call("Delete", "&id=" + idA + "," + id));
            Assert.NotNull(Call("Get", "&id=" + idA)["error"]);
            Assert.DoesNotContain(Call("Get", "s"), r => (string)r[key] == (string)id);
        }

        [Fact]
        public void SearchTakesQuotesAndCommentsAsTextAndKeepsAGivenTotal()
        {
            table = "Orders";
            // The quote and comment marker must be matched as plain text, finding nothing, and the
            // total passed in is echoed back rather than recounted.
            JToken page = Call("Search", "s&key=" + Uri.EscapeDataString("zz'--") + "&total=42");
            Assert.Empty(page["data"]);
            Assert.Equal(42, (int)page["total"]);
        }

        [Fact]
        public void ASaveThatFailsWritesNothingAndSaysWhy()
        {
            table = "Shippers";
            // %7Bbroken is the URL-encoded text {broken, which is not valid JSON, so the error
            // must begin with the service's fixed format message.
            Assert.StartsWith("提交的数据格式有错误", (string)Call("Save", "&data=%7Bbroken")["error"]);
            // The second row carries only its key; the whole batch must fail, and the next line
            // checks that the first row was not kept either.
            Assert.NotNull(Call("Save", "s" + Data(JArray.Parse("[{'ShipperID':0,'CompanyName':'Kept?'},{'ShipperID':0}]")))["error"]);
            Assert.DoesNotContain(Call("Get", "s"), r => (string)r["CompanyName"] == "Kept?");
            // Saving with a key that no stored row has must fail rather than insert.
            Assert.NotNull(Call("Save", Data(JObject.Parse("{'ShipperID':999,'Phone':'1'}")))["error"]);
        }
    }
}
