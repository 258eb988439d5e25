/*
 * Reads and writes Products rows through BaseBLL, keyed by the int ProductID, which the database
 * assigns on insert.
 */
using Northwind.Model;

namespace Northwind.BLL
{
    public class ProductsBLL : BaseBLL<Products>
    {
        public ProductsBLL() : base("ProductID") { }
    }
}
