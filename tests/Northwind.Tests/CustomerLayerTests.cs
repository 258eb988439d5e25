/*
 * Checks ListCustomersPresenter and CustomerService against the database of the shared "database"
 * fixture. ListingView records what the presenter displays. Each expectation is derived from
 * GetAllCustomers at assertion time, so rows inserted by other tests in the run do not throw the
 * counts off. The tests that write use distinct customer ids.
 */
using System.Collections.Generic;
using System.Linq;
using Northwind.Data;
using Northwind.Data.DTO;
using Northwind.Presentation;
using Northwind.Presentation.ViewInterfaces;
using Northwind.Service;
using Xunit;

namespace Northwind.Tests
{
    /// <summary>
    /// Test view: the presenter writes paging and sort state into these properties and passes rows
    /// to DisplayData, which replaces Shown.
    /// </summary>
    class ListingView : IViewCustomerListing
    {
        public List<Customer> Shown = new List<Customer>();
        public ListCustomersPresenter Presenter { get; set; }
        public bool PageIndexChanged { get; set; }
        public bool IsPagingEnabled { get; set; }
        public int PageSize { get; set; }
        public int CurrentPageIndex { get; set; }
        public string SortPropertyName { get; set; }
        public string PrevSortPropertyName { get; set; }
        public bool SortAscending { get; set; }
        public int TotalCustomers { get; set; }
        public void InitializeView() { Presenter.InitializeView(); }
        public void DisplayData(IEnumerable<Customer> dataSource) { Shown = dataSource.ToList(); }
        public void DisplayData(Customer dataSource) { Shown = new List<Customer> { dataSource }; }
        public IEnumerable<string> Ids { get { return Shown.Select(c => c.CustomerID); } }
    }

    [Collection("database")]
    public class CustomerLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service over the
        /// same database.
        /// </summary>
        readonly CustomerService service = new CustomerService(new DLinqDAOFactory());

        static ListingView Listing(bool paging = true)
        {
            ListingView view = new ListingView { IsPagingEnabled = paging, PageSize = 3 };
            // The presenter is not kept here; the tests reach it through view.Presenter.
            new ListCustomersPresenter(view, new DLinqDAOFactory());
            return view;
        }

        List<string> AllIds()
        {
            return service.GetAllCustomers().Select(c => c.CustomerID).ToList();
        }

        [Fact]
        public void InitializeViewShowsTheFirstPageOrAllRowsWithTheTotal()
        {
            ListingView paged = Listing(), unpaged = Listing(false);
            paged.InitializeView();
            unpaged.InitializeView();
            Assert.Equal(AllIds().Take(3), paged.Ids);
            Assert.Equal(AllIds(), unpaged.Ids);
            Assert.Equal(AllIds().Count, paged.TotalCustomers);
            // At least 7 rows with PageSize 3 gives pages of 3, 3 and at least 1 row, so page
            // index 1 in the other tests is a full page.
            Assert.True(paged.TotalCustomers >= 7);
        }

        [Fact]
        public void ShowCurrentPagePagesAndSorts()
        {
            ListingView view = Listing();
            view.CurrentPageIndex = 1;
            view.Presenter.ShowCurrentPage();
            // Page index 1 with PageSize 3 covers rows 3 to 5, counted from zero, hence
            // Skip(3).Take(3).
            Assert.Equal(AllIds().Skip(3).Take(3), view.Ids);

            view.SortPropertyName = "CompanyName";
            view.Presenter.ShowCurrentPage();
            // The expected order compares the names case-insensitively through ToLower.
            List<string> names = service.GetAllCustomers().Select(c => c.CompanyName).OrderBy(n => n.ToLower()).ToList();
            Assert.Equal(names.Skip(3).Take(3), view.Shown.Select(c => c.CompanyName));

            // Asking again with the same column and no page change flips the order to descending,
            // so the same page now comes from the reversed list.
            view.Presenter.ShowCurrentPage();
            names.Reverse();
            Assert.Equal(names.Skip(3).Take(3), view.Shown.Select(c => c.CompanyName));
        }

        [Fact]
        public void SortDirectionFollowsTheColumnAndThePageChange()
        {
            ListingView view = Listing();
            view.SortPropertyName = "City";
            view.Presenter.ShowCurrentPage();
            Assert.True(view.SortAscending);
            view.Presenter.ShowCurrentPage();
            Assert.False(view.SortAscending);
            // With PageIndexChanged set, the repeated City column keeps its direction; only a new
            // column, Country, resets it to ascending.
            view.PageIndexChanged = true;
            view.CurrentPageIndex = 1;
            view.Presenter.ShowCurrentPage();
            Assert.False(view.SortAscending);
            view.SortPropertyName = "Country";
            view.Presenter.ShowCurrentPage();
            Assert.True(view.SortAscending);
            Assert.Equal("Country", view.PrevSortPropertyName);
        }

        [Fact]
        public void AnUnknownSortStringPagesInTheDatabaseOrder()
        {
            // The first argument acts as a zero-based row offset: 2 with size 3 is expected to
            // give rows 2 to 4 in database order.
            Assert.Equal(AllIds().Skip(2).Take(3), service.GetCustomersByPage(2, 3, "Phone").Select(c => c.CustomerID));
        }

        [Fact]
        public void CustomersAreLookedUpByTheirId()
        {
            Assert.Equal("Alfreds Futterkiste", service.GetCustomer("ALFKI").CompanyName);
            Assert.Equal("Ernst Handel", Assert.Single(service.GetCustomerEnumerable("ERNSH")).CompanyName);
            // An unknown id gives null from GetCustomer and an empty sequence from
            // GetCustomerEnumerable.
            Assert.Null(service.GetCustomer("NONE1"));
            Assert.Empty(service.GetCustomerEnumerable("NONE1"));
        }

        [Fact]
        public void InsertStoresTheCustomer()
        {
            int before = service.GetCustomersCount();
            Assert.Equal("INS01", service.InsertCustomer(new Customer { CustomerID = "INS01", CompanyName = "Inserted Co", City = "Oslo" }));
            Assert.Equal("Oslo", service.GetCustomer("INS01").City);
            Assert.Equal(before + 1, service.GetCustomersCount());
        }

        [Fact]
        public void UpdatesWriteTheChangedValues()
        {
            service.InsertCustomer(new Customer { CustomerID = "UPD01", CompanyName = "Before", City = "Rome" });
            Customer customer = service.GetCustomer("UPD01");
            customer.ContactName = "Attached";
            service.UpdateCustomer(customer);
            Assert.Equal("Attached", service.GetCustomer("UPD01").ContactName);

            Customer cached = service.GetCustomer("UPD01"), changed = service.GetCustomer("UPD01");
            changed.City = "Milan";
            // The two-argument form gets the edited object and an unedited copy; only City differs
            // between them, and ContactName must keep its earlier value.
            service.UpdateCustomer(changed, cached);
            Assert.Equal("Milan", service.GetCustomer("UPD01").City);
            Assert.Equal("Attached", service.GetCustomer("UPD01").ContactName);

            changed = service.GetCustomer("UPD01");
            changed.CompanyName = "After";
            changed.Phone = "555";
            // The DAO method is called directly; all three columns, including City from the
            // previous update, must hold after it.
            new CustomerDAO().UpdateCustomer0(changed);
            Customer stored = service.GetCustomer("UPD01");
            Assert.Equal(new[] { "After", "555", "Milan" }, new[] { stored.CompanyName, stored.Phone, stored.City });
        }
    }
}
