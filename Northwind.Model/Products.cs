/*
 * Holds one row for ProductsBLL. BaseBLL maps each property to the column of the same name.
 */
namespace Northwind.Model
{
    /// <summary>
    /// A row of the Products table.
    /// </summary>
    public class Products
    {
        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public int? SupplierID { get; set; }
        public int? CategoryID { get; set; }
        public string QuantityPerUnit { get; set; }
        public decimal? UnitPrice { get; set; }
        public short? UnitsInStock { get; set; }
        public short? UnitsOnOrder { get; set; }
        public short? ReorderLevel { get; set; }
        /// <summary>
        /// Not nullable: Query skips a NULL column, so the property keeps its default, false.
        /// </summary>
        public bool Discontinued { get; set; }
    }
}
