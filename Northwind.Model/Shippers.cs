namespace Northwind.Model
{
    /// <summary>
    /// A row of the Shippers table.
    /// </summary>
    public class Shippers
    {
        public int ShipperID { get; set; }
        public string CompanyName { get; set; }
        public string Phone { get; set; }
    }
}
