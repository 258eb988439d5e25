/*
 * Holds one row for EmployeesBLL. BaseBLL maps each property to the column of the same name and
 * skips columns that are NULL when it reads.
 */
using System;

namespace Northwind.Model
{
    /// <summary>
    /// A row of the Employees table (its Photo picture left out).
    /// </summary>
    public class Employees
    {
        /// <summary>
        /// This key is an int, so BaseBLL leaves it out of an INSERT and then sets it from the
        /// identity value the database returns.
        /// </summary>
        public int EmployeeID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Title { get; set; }
        public string TitleOfCourtesy { get; set; }
        /// <summary>
        /// Nullable, so a NULL date stays null. Query converts a stored value to DateTime, the
        /// underlying type.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public DateTime? HireDate { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string Extension { get; set; }
        public string Notes { get; set; }
        public int? ReportsTo { get; set; }
        public string PhotoPath { get; set; }
    }
}
