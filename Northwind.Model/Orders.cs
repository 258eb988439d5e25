/*
 * Holds one row for OrdersBLL. BaseBLL maps each property to the column of the same name and skips
 * NULL columns when it reads.
 */
using System;

namespace Northwind.Model
{
    /// <summary>
    /// A row of the Orders table.
    /// </summary>
    public class Orders
    {
        /// <summary>
        /// This key is an int, so it is database-assigned: Insert omits it and writes the new
        /// identity back into the model.
        /// </summary>
        public int OrderID { get; set; }
        public string CustomerID { get; set; }
        /// <summary>
        /// Nullable ints and dates keep NULL columns as null instead of 0 or DateTime.MinValue.
        /// </summary>
        public int? EmployeeID { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? RequiredDate { get; set; }
        public DateTime? ShippedDate { get; set; }
        public int? ShipVia { get; set; }
        public decimal? Freight { get; set; }
        public string ShipName { get; set; }
        public string ShipAddress { get; set; }
        public string ShipCity { get; set; }
        public string ShipRegion { get; set; }
        public string ShipPostalCode { get; set; }
        public string ShipCountry { get; set; }
    }
}
