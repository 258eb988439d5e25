/*
 * Holds one row for CustomersBLL. BaseBLL reads and writes each property as the column of the same
 * name. Every field is text, so a NULL column leaves the property null.
 */
namespace Northwind.Model
{
    /// <summary>
    /// A row of the Customers table.
    /// </summary>
    public class Customers
    {
        public string CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
    }
}
