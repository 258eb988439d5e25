/*
 * Runs a console demonstration of the customer listing presenter and CustomerService. ConsoleView
 * holds the paging and sort state that the presenter reads, and it prints whatever the presenter
 * passes back through DisplayData and TotalCustomers. Main sets that state, asks for pages, then
 * inserts, reads back and updates a customer whose id and company name come from the command line.
 */
using System;
using System.Collections.Generic;
using Northwind.Data;
using Northwind.Data.DTO;
using Northwind.Presentation;
using Northwind.Presentation.ViewInterfaces;
using Northwind.Service;

namespace ListCustomers
{
    /// <summary>
    /// A console view of the customer listing: prints the rows, the page and the total it is given.
    /// </summary>
    class ConsoleView : IViewCustomerListing
    {
        /// <summary>
        /// Main uses this after constructing the presenter, so it relies on that constructor to
        /// attach the presenter to the view.
        /// </summary>
        public ListCustomersPresenter Presenter { get; set; }
        public bool PageIndexChanged { get; set; }
        public bool IsPagingEnabled { get { return true; } }
        public int PageSize { get; set; }
        public int CurrentPageIndex { get; set; }
        public string SortPropertyName { get; set; }
        public string PrevSortPropertyName { get; set; }
        public bool SortAscending { get; set; }

        public int TotalCustomers
        {
            get { return total; }
            // Each time a total is assigned, it is also printed as a line.
            set { total = value; Console.WriteLine("Total customers: {0}", value); }
        }
        int total;

        public void InitializeView()
        {
            Presenter.InitializeView();
        }

        public void DisplayData(IEnumerable<Customer> dataSource)
        {
            // The page number prints from 1, while CurrentPageIndex counts from 0. For example,
            // index 1 with PageSize 3 prints "Page 2 (size 3)". The sort note appears only when
            // SortPropertyName is set.
            Console.WriteLine("Page {0} (size {1}){2}:", CurrentPageIndex + 1, PageSize,
                String.IsNullOrEmpty(SortPropertyName) ? "" : ", sorted by " + SortPropertyName + (SortAscending ? "" : " descending"));
            foreach (Customer customer in dataSource)
                DisplayData(customer);
        }

        public void DisplayData(Customer c)
        {
            Console.WriteLine("  {0,-5} {1,-30} {2,-20} {3,-15} {4}", c.CustomerID, c.CompanyName, c.ContactName, c.City, c.Country);
        }
    }

    class Program
    {
        static int Main(string[] args)
        {
            // Both arguments are needed. Without them, the usage line prints and the exit code is
            // 1.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: ListCustomers.exe <new customer id> <company name>");
                return 1;
            }
            DLinqDAOFactory factory = new DLinqDAOFactory();
            // Three rows per page makes paging visible with only a few customers.
            ConsoleView view = new ConsoleView { PageSize = 3 };
            // The presenter is not kept in a variable. From here on it is reached as
            // view.Presenter.
            new ListCustomersPresenter(view, factory);

            view.InitializeView();
            // The second page (index 1) is flagged as a page change before it is shown.
            view.CurrentPageIndex = 1;
            view.PageIndexChanged = true;
            view.Presenter.ShowCurrentPage();

            // Back on the first page, with a sort field and no page change. The page is shown
            // twice with identical view settings, so any state the presenter keeps between calls
            // shows up as a difference between the two printouts.
            view.CurrentPageIndex = 0;
            view.PageIndexChanged = false;
            view.SortPropertyName = "CompanyName";
            view.Presenter.ShowCurrentPage();
            view.Presenter.ShowCurrentPage();

            CustomerService service = new CustomerService(factory);
            // args[0] becomes the key of the new row, and every later read looks the customer up
            // by that same id.
            Customer customer = new Customer { CustomerID = args[0], CompanyName = args[1], ContactName = "New Contact", City = "Madrid", Country = "Spain" };
            Console.WriteLine("Inserted customer {0}", service.InsertCustomer(customer));
            Customer stored = service.GetCustomer(args[0]);
            Console.Write("Read back:");
            view.DisplayData(stored);

            // One field changes on the copy just read, and it is saved with the one-argument
            // update.
            stored.ContactName = "Changed Contact";
            service.UpdateCustomer(stored);
            Console.Write("Updated:");
            view.DisplayData(service.GetCustomer(args[0]));

            // Two separate reads of the same row: the second one is changed and passed first, the
            // untouched one second.
            Customer cached = service.GetCustomer(args[0]);
            Customer changed = service.GetCustomer(args[0]);
            changed.City = "Sevilla";
            service.UpdateCustomer(changed, cached);
            Console.Write("Updated from the cached copy:");
            view.DisplayData(service.GetCustomer(args[0]));
            return 0;
        }
    }
}
