/*
 * Base for presenters that drive a view. The constructor stores the view through the View setter,
 * which registers the presenter on that view. InitializeView then asks the subclass's
 * GetInitialViewData for data and shows it.
 */
#region Using section

using System.Collections.Generic;
using Northwind.Business.DataInterfaces;
using Northwind.Presentation.ViewInterfaces;

#endregion

namespace Northwind.Presentation
{
    public abstract class BasePresenter<P, DTO> where
        P : BasePresenter<P, DTO>
    {
        #region Data members

        IView<P, DTO> _view;
        IDaoFactory _daoFactory;

        #endregion

        #region Constructors

        public BasePresenter(IView<P, DTO> view) : this(view, null) { }

        public BasePresenter(IView<P, DTO> view, IDaoFactory daoFactory)
        {
            View = view;
            _daoFactory = daoFactory;
        }

        #endregion

        #region Methods

        public virtual void InitializeView()
        {
            IEnumerable<DTO> data = GetInitialViewData();

            // A null result skips DisplayData, so the view keeps whatever it showed before.
            if (data != null)
                View.DisplayData(data);
        }

        #endregion

        #region Properties
        protected IDaoFactory DaoFactory
        {
            get { return _daoFactory; }
        }

        protected virtual IView<P, DTO> View
        {
            get { return _view; }
            set
            {
                _view = value;
                // Casting through object lets this be handed over as the self-referencing
                // parameter P. If P is not the actual derived class, the cast throws at run time.
                _view.Presenter = (P)(object)this;
            }
        }

        #endregion

        #region Abstract methods

        protected abstract IEnumerable<DTO> GetInitialViewData();

        #endregion
    }
}
