namespace Northwind.Model
{
    /// <summary>
    /// A row of the Region table.
    /// </summary>
    public class Region
    {
        public int RegionID { get; set; }
        public string RegionDescription { get; set; }
    }
}
