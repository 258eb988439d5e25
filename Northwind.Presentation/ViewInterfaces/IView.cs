/*
 * Contracts the presenters use to drive views. IView links a view to its presenter and its display
 * methods. IViewCustomerListing adds the paging, sorting and total-count state that
 * ListCustomersPresenter reads and writes.
 */
#region Using section

using System.Collections.Generic;

#endregion

namespace Northwind.Presentation.ViewInterfaces
{
    public interface IBaseView
    {
        void InitializeView();
    }

    public interface IView<P, DTO> : IBaseView 
        where P : BasePresenter<P, DTO>
    {
        /// <summary>
        /// Set by the BasePresenter View setter when a presenter is built for this view.
        /// </summary>
        P Presenter { get; set; }
        bool PageIndexChanged { get; set; }
        void DisplayData(IEnumerable<DTO> dataSource);
        void DisplayData(DTO dataSource);
    }

    public interface IViewCustomerListing : IView<ListCustomersPresenter, Data.DTO.Customer>, IBaseView
    {
        #region Paging

        bool IsPagingEnabled { get; }
        int PageSize { get; set; }
        int CurrentPageIndex { get; set; }

        #endregion

        #region Sorting

        string SortPropertyName { get; set; }
        string PrevSortPropertyName { get; set; }
        bool SortAscending { get; set; }

        #endregion

        #region Others

        int TotalCustomers { get; set; }

        #endregion
    }
}
