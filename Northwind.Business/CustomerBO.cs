/*
 * Passes each customer request straight to a customer data access object and returns its result
 * unchanged. The object is obtained once from the factory in the constructor, and no method adds
 * logic of its own.
 */
using System.Collections.Generic;
using Northwind.Business.DataInterfaces;
using Northwind.Data.DTO;


namespace Northwind.Business
{
    public class CustomerBO : BaseBO
    {
        private ICustomerDAO _dao;

        public CustomerBO (IDaoFactory daoFactory)
            : base(daoFactory)
        {
            // The base constructor runs first and sets daoFactory, so it can be used here; the one
            // DAO created here serves every later call.
            _dao = this.daoFactory.CreateCustomerDAO();
        }


        public IEnumerable<Customer> GetAllCustomers()
        {
            return _dao.GetAllCustomers();
        }

        public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize)
        {
            return _dao.GetCustomersByPage(startRowIndex, pageSize);
        }

        /// <summary>
        /// The sort text is passed on as is, with no checking at this layer.
        /// </summary>
        public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize, string sortParam)
        {
            return _dao.GetCustomersByPage(startRowIndex, pageSize, sortParam);
        }

        public int GetCustomersCount()
        {
            return _dao.GetCustomersCount();
        }

        public Customer GetCustomer(string id)
        {
            return _dao.GetCustomer(id);
        }

        public IEnumerable<Customer> GetCustomerEnumerable(string id)
        {
            return _dao.GetCustomerEnumerable(id);
        }

        public void UpdateCustomer(Customer custData)
        {
            _dao.UpdateCustomer(custData);
        }

        public void UpdateCustomer(Customer custData, Customer cachedCustData)
        {
            // Both the new values and the cached copy go to the DAO, which decides how the cached
            // copy is used.
            _dao.UpdateCustomer(custData, cachedCustData);
        }

        public string InsertCustomer(Customer cust)
        {
            // Returns the string that the DAO gives back for the inserted customer.
            return _dao.InsertCustomer(cust);
        }
    }
}
