/*
 * Serves customer lookups, paging, counting, updates and inserts by passing each call and its
 * arguments straight to one CustomerBO built from the given DAO factory and returning its result,
 * so the class can be used through either of its two interfaces.
 */
using Northwind.Business;
using Northwind.Business.DataInterfaces;
using Northwind.Data.DTO;
using System.Collections.Generic;

namespace Northwind.Service
{
	public class CustomerService : ICustomerService, ICustomerDAO
	{
		/// <summary>
		/// Assigned only in the constructor; every method here depends on it.
		/// </summary>
		private CustomerBO _bo;

		public CustomerService(IDaoFactory daoFactory)
		{
			_bo = new CustomerBO(daoFactory);
		}

		public IEnumerable<Customer> GetAllCustomers()
		{
			return _bo.GetAllCustomers();
		}

		public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize)
		{
			return _bo.GetCustomersByPage(startRowIndex, pageSize);
		}

		/// <summary>
		/// The sort parameter is passed through as given, so CustomerBO alone decides how it is
		/// read.
		/// </summary>
		public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize, string sortParam)
		{
			return _bo.GetCustomersByPage(startRowIndex, pageSize, sortParam);
		}

		public int GetCustomersCount()
		{
			return _bo.GetCustomersCount();
		}

		public Customer GetCustomer(string id)
		{
			return _bo.GetCustomer(id);
		}

		public IEnumerable<Customer> GetCustomerEnumerable(string id)
		{
			return _bo.GetCustomerEnumerable(id);
		}

		public void UpdateCustomer(Customer custData)
		{
			_bo.UpdateCustomer(custData);
		}

		public void UpdateCustomer(Customer custData, Customer oldCust)
		{
			_bo.UpdateCustomer(custData, oldCust);
		}

		/// <summary>
		/// Returns the string produced by CustomerBO.InsertCustomer without change.
		/// </summary>
		public string InsertCustomer(Customer cust)
		{
			return _bo.InsertCustomer(cust);
		}
	}
}
