/*
 * Declares customer reads for the listing: all rows, a page of pageSize rows from a starting row
 * index with an optional sort text, and the total row count.
 */
using System.Collections.Generic;
using Northwind.Data.DTO;

namespace Northwind.Service
{
	public interface ICustomerService
	{
		IEnumerable<Customer> GetAllCustomers();
		IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize);
		IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize, string sortParam);
		int GetCustomersCount();
	}
}
