/*
 * Creates the customer data access object that CustomerBO requests once when it is built.
 */
using Northwind.Data.DTO;


namespace Northwind.Business.DataInterfaces
{
    public interface IDaoFactory
    {
        ICustomerDAO CreateCustomerDAO();
    }
}
