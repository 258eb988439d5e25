/*
 * Hands out new LINQ to SQL customer DAOs through IDaoFactory.
 */
using Northwind.Business.DataInterfaces;

namespace Northwind.Data
{
    public class DLinqDAOFactory : IDaoFactory
    {
        public ICustomerDAO CreateCustomerDAO()
        {
            return new CustomerDAO();
        }
    }
}
