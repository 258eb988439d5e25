namespace Northwind.Model
{
    /// <summary>
    /// A row of the Territories table.
    /// </summary>
    public class Territories
    {
        public string TerritoryID { get; set; }
        public string TerritoryDescription { get; set; }
        public int RegionID { get; set; }
    }
}
