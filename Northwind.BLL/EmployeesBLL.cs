/*
 * Reads and writes Employees rows through BaseBLL, keyed by the int EmployeeID, which the database
 * assigns on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class EmployeesBLL : BaseBLL<Employees>
    {
        public EmployeesBLL() : base("EmployeeID") { }
    }
}
