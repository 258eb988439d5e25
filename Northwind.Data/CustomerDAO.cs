/*
 * Reads and writes Customer rows through LINQ to SQL, with a fresh context from ContextFactory in
 * every method, so nothing is cached or tracked between calls. The list and paging methods return
 * queries that have not run yet; the database is hit only when the caller enumerates them. The
 * count, single-customer and list-by-id methods run at once. Updates come in three forms: load the
 * row and copy fields onto it, attach and refresh against the database, or attach with an earlier
 * copy as the original values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq;

using Northwind.Business.DataInterfaces;
using Northwind.Data.DTO;

namespace Northwind.Data
{
    public class CustomerDAO : ICustomerDAO
    {
        #region ICustomerDAO Members

        public IEnumerable<Customer> GetAllCustomers()
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            // Returns the table itself, so each enumeration by the caller runs a new SELECT over
            // all customers.
            return context.Customers;
        }

        public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize)
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            // Skip and Take become SQL paging; no ordering is applied here, so which rows form a
            // page is up to the server.
            return context.Customers.Skip(startRowIndex).Take(pageSize);
        }

        public IEnumerable<Customer> GetCustomersByPage(int startRowIndex, int pageSize, string sortParam)
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            IOrderedQueryable<Customer> customers = null;

            // Matches a column name, optionally followed by " DESC", exactly and case-sensitively;
            // null or any other text leaves customers null. Example: "City DESC" with
            // startRowIndex 20 and pageSize 10 yields rows 21 to 30 by descending City.
            switch (sortParam)
            {

                case "ContactName DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.ContactName);
                    break;
                case "ContactName":
                    customers = context.Customers.OrderBy(cust => cust.ContactName);
                    break;

                case "ContactTitle DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.ContactTitle);
                    break;
                case "ContactTitle":
                    customers = context.Customers.OrderBy(cust => cust.ContactTitle);
                    break;

                case "CompanyName DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.CompanyName);
                    break;
                case "CompanyName":
                    customers = context.Customers.OrderBy(cust => cust.CompanyName);
                    break;

                case "Country DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.Country);
                    break;
                case "Country":
                    customers = context.Customers.OrderBy(cust => cust.Country);
                    break;

                case "PostalCode DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.PostalCode);
                    break;
                case "PostalCode":
                    customers = context.Customers.OrderBy(cust => cust.PostalCode);
                    break;

                case "City DESC":
                    customers = context.Customers.OrderByDescending(cust => cust.City);
                    break;
                case "City":
                    customers = context.Customers.OrderBy(cust => cust.City);
                    break;

            }

            // An unmatched sort string falls back to the same unordered paging as the two-argument
            // overload.
            return customers == null ? 
                context.Customers.Skip(startRowIndex).Take(pageSize) :
                customers.Skip(startRowIndex).Take(pageSize);
        }

        public int GetCustomersCount()
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            // Runs a COUNT query immediately and returns the number.
            return context.Customers.Count();
        }

        public Customer GetCustomer(string id)
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            // Returns null when no row matches and throws InvalidOperationException if more than
            // one does.
            return context.Customers.Where(c => c.CustomerID == id).SingleOrDefault<Customer>();
        }

        public IEnumerable<Customer> GetCustomerEnumerable(string id)
        {
            NorthwindContext context = ContextFactory.CreateDataContext();
            // ToList runs the query now and returns a list with zero or more customers.
            return context.Customers.Where(c => c.CustomerID == id).ToList<Customer>();
        }

        /// <summary>
        /// DLINQ attaches to your business entities by tracking changes and by locking.
        /// The general idea is to attach your current copy to the current database (easy)
        /// then get the current database copy and get it in sync with your current one.
        /// </summary>
        public void UpdateCustomer0(Customer custData)
        {
            if (custData == null)
                return;

            NorthwindContext context = ContextFactory.CreateDataContext();
            // Loads the stored row; if none exists, nothing is changed and the SubmitChanges below
            // writes nothing.
            Customer currentCust = context.Customers.SingleOrDefault(cu => cu.CustomerID == custData.CustomerID);

            if (currentCust != null)
            {
                // Only these seven fields are copied; every other member keeps its database value.
                currentCust.ContactTitle = custData.ContactTitle;
                currentCust.ContactName = custData.ContactName;
                currentCust.CompanyName = custData.CompanyName;
                currentCust.Phone = custData.Phone;
                currentCust.Fax = custData.Fax;
                currentCust.Country = custData.Country;
                currentCust.PostalCode = custData.PostalCode;
            }

            try
            {
                context.SubmitChanges(ConflictMode.ContinueOnConflict); // has to be done this way for Db sync
                // else exception will be thrown and one can loop through conflicts
                // and resolve them.
            }
            catch (ChangeConflictException)
            {
                // Automerge database values for members that client
                // has not modified.
                foreach (ObjectChangeConflict occ in context.ChangeConflicts)
                {
                    // KeepChanges keeps the values assigned above and takes current database
                    // values for members not set here.
                    occ.Resolve(RefreshMode.KeepChanges);
                }
                // Submits again in the default mode, which stops at the first conflict, so a new
                // conflict now throws to the caller.
                context.SubmitChanges();
            }
        }



        public void UpdateCustomer(Customer custData)
        {
            if (custData == null)
                return;

            NorthwindContext context = ContextFactory.CreateDataContext();
            // Attaching without original values registers the object as unchanged, so
            // SubmitChanges alone would write nothing.
            context.Customers.Attach(custData);// attach C# object to DlinqContext
            // Reads the database row and keeps the object's values, so every member that differs
            // from the database counts as modified and is written.
            context.Refresh(RefreshMode.KeepCurrentValues, custData);
            // Conflicts are not caught here, so a ChangeConflictException reaches the caller.
            context.SubmitChanges(ConflictMode.ContinueOnConflict);
        }

        public void UpdateCustomer(Customer custData, Customer cachedCustData)
        {
            if (custData == null )
                return;
            NorthwindContext context = ContextFactory.CreateDataContext();
            // The cached copy supplies the original values: members that differ from it are
            // updated, and the originals drive the concurrency check.
            context.Customers.Attach(custData, cachedCustData);

            try 
            {
                context.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (ChangeConflictException) 
            {
                // KeepCurrentValues makes the caller's values win over the database for every
                // conflicting member before resubmitting.
                context.ChangeConflicts.ResolveAll(RefreshMode.KeepCurrentValues);
                context.SubmitChanges();
            }
        }

        public string InsertCustomer(Customer cust)
        {
            if (cust == null)
                return null;

            NorthwindContext context = ContextFactory.CreateDataContext();
            // The insert is only queued; the next line writes it to the database.
            context.Customers.InsertOnSubmit(cust);
            context.SubmitChanges();

            // Returns the ID read from the object after the insert; null input returns null
            // without touching the database.
            return cust.CustomerID;
        }

        #endregion
    }
}
