/*
 * Presenter that fills a customer listing view from a customer service, paging and sorting by
 * values the view holds. InitializeView shows the first data and the total count. ShowCurrentPage
 * reads the page index, page size and sort state from the view, updates that sort state, fetches
 * one page and refreshes the count.
 */
#region Using section

using System;
using System.Collections.Generic;
using Northwind.Business;
using Northwind.Business.DataInterfaces;
using Northwind.Data.DTO;
using Northwind.Presentation.ViewInterfaces;
using Northwind.Service;

#endregion

namespace Northwind.Presentation
{
    public class ListCustomersPresenter : BasePresenter<ListCustomersPresenter, Customer>
    {
        protected ICustomerService service;

        #region Constructors

        public ListCustomersPresenter(IViewCustomerListing view, IDaoFactory daoFactory) : base(view, daoFactory)
        {
            // DaoFactory is already set here, because the base constructor runs first.
            service = new CustomerService(DaoFactory);
        }

        public ListCustomersPresenter(IViewCustomerListing view, IDaoFactory daoFactory, ICustomerService service)
            : base(view, daoFactory)
        {
            this.service = service;
        }

        #endregion

        #region Methods

        public override void InitializeView()
        {
            base.InitializeView();

            View.TotalCustomers = service.GetCustomersCount();
        }

        public void ShowCurrentPage()
        {
            IEnumerable<Customer> customers = null;

            if (String.IsNullOrEmpty(View.SortPropertyName))
                customers = service.GetCustomersByPage(StartRowIndex, View.PageSize);
            else
            {
                // A new sort column starts ascending, and the same column again flips the
                // direction. When only the page changed, the direction stays, so paging keeps the
                // current order.
                if (String.IsNullOrEmpty(View.PrevSortPropertyName) ||
                    View.SortPropertyName != View.PrevSortPropertyName)
                {
                    View.SortAscending = true;
                    View.PrevSortPropertyName = View.SortPropertyName;
                }
                else if (!View.PageIndexChanged)
                    View.SortAscending = !View.SortAscending;

                // For example, SortPropertyName "City" with SortAscending false gives "City DESC".
                string sortBy = View.SortPropertyName + (View.SortAscending ? "" : " DESC");

                customers = service.GetCustomersByPage(StartRowIndex, View.PageSize, sortBy);
            }

            View.DisplayData(customers);
            View.TotalCustomers = service.GetCustomersCount();
        }

        #endregion

        #region Properties

        protected IViewCustomerListing View
        {
            get { return (IViewCustomerListing)base.View; }
            set { base.View = value; }
        }

        protected int StartRowIndex
        {
            // The zero-based page index times the page size, so page 2 with a size of 10 starts at
            // row 20.
            get { return View.CurrentPageIndex * View.PageSize; }
        }

        #endregion

        #region Template methods

        protected override IEnumerable<Customer> GetInitialViewData()
        {
            // Without paging, every customer is loaded at once.
            if (View.IsPagingEnabled)
                return service.GetCustomersByPage(StartRowIndex, View.PageSize);
            return service.GetAllCustomers();
        }

        #endregion
    }
}
