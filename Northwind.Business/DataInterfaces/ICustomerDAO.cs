/*
 * Defines the customer operations that CustomerBO forwards one for one: full and paged listing
 * with an optional sort, counting, lookup by id, and updating and inserting.
 */
using System.Collections.Generic;
using Northwind.Data.DTO;


namespace Northwind.Business.DataInterfaces
{
    public interface ICustomerDAO
    {
        IEnumerable<Customer> GetAllCustomers();
        IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize);
        IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize, string sortParam);
        int GetCustomersCount();
        Customer GetCustomer(string id);
        IEnumerable<Customer> GetCustomerEnumerable(string id);
        void UpdateCustomer(Customer custData);
        /// <summary>
        /// The second overload also takes a cached copy of the customer beside the new data.
        /// </summary>
        void UpdateCustomer(Customer custData, Customer cachedCust);
        string InsertCustomer(Customer cust);
    }
}
