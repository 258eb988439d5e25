/*
 * Reads and writes Customers rows through BaseBLL, keyed by the text CustomerID, which the caller
 * supplies on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class CustomersBLL : BaseBLL<Customers>
    {
        public CustomersBLL() : base("CustomerID") { }
    }
}
