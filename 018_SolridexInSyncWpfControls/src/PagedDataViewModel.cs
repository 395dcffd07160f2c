/*
 * Splits a fixed item list into pages and publishes the items of the current page. Changing
 * CurrentPage or CurrentSortDescriptions runs Refresh, which sorts the whole list again and copies
 * one page into PagedItems. After that it notifies the four page commands. Each command holds a
 * reference back to the view model, reads CurrentPage and TotalPages in CanExecute, and calls one
 * of the internal Move methods. TotalItems and TotalPages are computed once in the constructor,
 * and CurrentPage starts null, so PagedItems stays null until a page is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;

namespace Solridex.InSync.Wpf.Controls
{
    public class PagedDataViewModel<T> : DependencyObject
    {
        public static readonly DependencyProperty CurrentSortDescriptionsProperty =
            DependencyProperty.Register("CurrentSortDescriptions",
            typeof(SortDescriptionCollection),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage",
            typeof(int?),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TotalPagesProperty =
            DependencyProperty.Register("TotalPages",
            typeof(int?),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty PagedItemsProperty =
            DependencyProperty.Register("PagedItems",
            typeof(IEnumerable<T>),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty LastPageCommandProperty =
            DependencyProperty.Register("LastPageCommand",
            typeof(LastPageCommand<T>),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty FirstPageCommandProperty =
            DependencyProperty.Register("FirstPageCommand",
            typeof(FirstPageCommand<T>),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty NextPageCommandProperty =
            DependencyProperty.Register("NextPageCommand",
            typeof(NextPageCommand<T>),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty PreviousPageCommandProperty =
            DependencyProperty.Register("PreviousPageCommand",
            typeof(PreviousPageCommand<T>),
            typeof(PagedDataViewModel<T>),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Enumerated once for its count and again on every Refresh.
        /// </summary>
        public IEnumerable<T> AllItems { get; private set; }

        public int PageSize { get; private set; }
        public int TotalItems { get; private set; }

        /// <summary>
        /// Replacing this collection resets to page 1; adding to the existing collection raises no
        /// change here.
        /// </summary>
        public SortDescriptionCollection CurrentSortDescriptions
        {
            get { return (SortDescriptionCollection)GetValue(CurrentSortDescriptionsProperty); }
            set { SetValue(CurrentSortDescriptionsProperty, value); }
        }

        /// <summary>
        /// 1-based page number; null until first set.
        /// </summary>
        public int? CurrentPage
        {
            get { return (int?)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public int? TotalPages
        {
            get { return (int?)GetValue(TotalPagesProperty); }
            set { SetValue(TotalPagesProperty, value ); }
        }

        public IEnumerable<T> PagedItems
        {
            get { return (IEnumerable<T>)GetValue(PagedItemsProperty); }
            set { SetValue(PagedItemsProperty, value); }
        }

		public LastPageCommand<T> LastPageCommand
		{
			get { return (LastPageCommand<T>)GetValue(LastPageCommandProperty); }
			set { SetValue(LastPageCommandProperty, value); }
		}

		public FirstPageCommand<T> FirstPageCommand
		{
			get { return (FirstPageCommand<T>)GetValue(FirstPageCommandProperty); }
			set { SetValue(FirstPageCommandProperty, value); }
		}

		public NextPageCommand<T> NextPageCommand
		{
			get { return (NextPageCommand<T>)GetValue(NextPageCommandProperty); }
			set { SetValue(NextPageCommandProperty, value); }
		}

		public PreviousPageCommand<T> PreviousPageCommand
		{
			get { return (PreviousPageCommand<T>)GetValue(PreviousPageCommandProperty); }
			set { SetValue(PreviousPageCommandProperty, value); }
		}

        /// <summary>
        /// The commands are created first because setting properties later can reach
        /// OnPropertyChanged, which calls them. pageSize of 0 makes GetTotalPages throw
        /// DivideByZeroException.
        /// </summary>
        public PagedDataViewModel(IEnumerable<T> allItems, int pageSize)
        {
            this.FirstPageCommand = new FirstPageCommand<T>(this);
            this.PreviousPageCommand = new PreviousPageCommand<T>(this);
            this.NextPageCommand = new NextPageCommand<T>(this);
            this.LastPageCommand = new LastPageCommand<T>(this);

            AllItems = allItems;
            PageSize = pageSize;
            TotalItems = allItems.Count();
            this.TotalPages = GetTotalPages();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Setting CurrentPage to 1 re-enters this method through the CurrentPage branch when
            // the page actually changes. The explicit Refresh covers the case where it was already
            // 1 and no change is raised.
            if (e.Property == PagedDataViewModel<T>.CurrentSortDescriptionsProperty)
            {
                CurrentPage = 1;
                Refresh();
                FirstPageCommand.OnCanExecuteChanged();
                PreviousPageCommand.OnCanExecuteChanged();
                NextPageCommand.OnCanExecuteChanged();
                LastPageCommand.OnCanExecuteChanged();
            }
            else if (e.Property == PagedDataViewModel<T>.CurrentPageProperty)
            {
                Refresh();
                FirstPageCommand.OnCanExecuteChanged();
                PreviousPageCommand.OnCanExecuteChanged();
                NextPageCommand.OnCanExecuteChanged();
                LastPageCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Rounds up: 23 items with page size 10 gives 2 remainder 3, so 3 pages; 20 items gives
        /// exactly 2.
        /// </summary>
        private int GetTotalPages()
        {
            int extraPage;
            int pages = Math.DivRem(TotalItems, PageSize, out extraPage);

            if (extraPage != 0)
            {
                return pages + 1;
            }
            else {
                return pages;
            }
        }

        /// <summary>
        /// Zero-based index of the page's first item: page 3 of size 10 starts at 20.
        /// </summary>
        private int GetPageStartIndex()
        {
            return (CurrentPage.GetValueOrDefault() - 1) * PageSize;
        }

        /// <summary>
        /// Inclusive end index, clamped to the last item: page 3 of size 10 over 23 items gives 29,
        /// cut to 22.
        /// </summary>
        private int GetPageEndIndex()
        {
            int endIndex = GetPageStartIndex() + PageSize - 1;

            if (endIndex >= TotalItems)
            {
                endIndex = TotalItems - 1; 
            }

            return endIndex;
        }

        /// <summary>
        /// A new CollectionViewSource is built on each call, so the sort always reflects the
        /// current AllItems and sort descriptions.
        /// </summary>
        private CollectionViewSource GetSortedCollection()
        {
            CollectionViewSource viewSource = new CollectionViewSource() { Source = AllItems };

            if ( CurrentSortDescriptions != null) { 
                foreach(SortDescription sortDescription in CurrentSortDescriptions)
                {
                    viewSource.SortDescriptions.Add(sortDescription);
                }
            }

            viewSource.View.Refresh();

            return viewSource;
        }

		#region Paging Methods

		internal void Refresh()
		{
			int start = GetPageStartIndex();
			int end = GetPageEndIndex();

			// The page is read from the sorted view, so indexes refer to sorted order, not to the
			// order of AllItems.
			CollectionViewSource viewSource = GetSortedCollection();
			viewSource.View.MoveCurrentToPosition(start);

			List<T> items = new List<T>();
			// Inclusive loop; with start 20 and end 22 it copies three items.
			for (int i = start; i <= end; i++)
			{
				viewSource.View.MoveCurrentToPosition(i);
				// The view's current item is cast back to T.
				items.Add((T)viewSource.View.CurrentItem);
			}

			// A new list is assigned each time, so bindings to PagedItems see a changed value.
			this.PagedItems = items;
		}

		internal void MoveToNextPage()
		{
			// A lifted comparison with a null CurrentPage or TotalPages is false, so nothing
			// happens before a page is set.
			if (CurrentPage < TotalPages)
			{
				CurrentPage = CurrentPage + 1;
			}
		}

		internal void MoveToPreviousPage()
		{
			// Stops at page 1; a null CurrentPage compares false.
			if (CurrentPage > 1)
			{
				CurrentPage = CurrentPage - 1;
			}
		}

		internal void MoveToFirstPage()
		{
			CurrentPage = 1;
		}

		internal void MoveToLastPage()
		{
			// False when there are no pages, so CurrentPage never becomes 0.
			if (TotalPages > 0)
			{
				CurrentPage = TotalPages;
			}
		}

		#endregion
	}

	/// <summary>
	/// Command for the first page; CanExecute is true whenever CurrentPage is not 1, including when
	/// it is null.
	/// </summary>
	public class FirstPageCommand<T> : ICommand
    {
        private PagedDataViewModel<T> viewModel;

        public FirstPageCommand(PagedDataViewModel<T> viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
			return viewModel.CurrentPage != 1;
		}

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Called by the view model after every page or sort change so bound controls query
        /// CanExecute again.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null )
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            viewModel.MoveToFirstPage();
        }
    }

    /// <summary>
    /// Enabled under the same rule as the first-page command; the move itself also refuses to go
    /// below page 1.
    /// </summary>
    public class PreviousPageCommand<T> : ICommand
    {
        private PagedDataViewModel<T> viewModel;

        public PreviousPageCommand(PagedDataViewModel<T> viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
			return viewModel.CurrentPage != 1;
		}

        public event EventHandler CanExecuteChanged;

        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            viewModel.MoveToPreviousPage();
        }
    }

    /// <summary>
    /// Disabled only when CurrentPage equals TotalPages; MoveToNextPage still guards against
    /// passing the last page.
    /// </summary>
    public class NextPageCommand<T> : ICommand
    {
        private PagedDataViewModel<T> viewModel;
        public NextPageCommand(PagedDataViewModel<T> viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
			return viewModel.CurrentPage != viewModel.TotalPages;
		}

		public event EventHandler CanExecuteChanged;

        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            viewModel.MoveToNextPage();
        }
    }

    /// <summary>
    /// Shares the next-page enabling rule; MoveToLastPage does nothing when there are no pages.
    /// </summary>
    public class LastPageCommand<T> : ICommand
    {
        private PagedDataViewModel<T> viewModel;

        public LastPageCommand(PagedDataViewModel<T> viewModel)
        {
            this.viewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
			return viewModel.CurrentPage != viewModel.TotalPages;
		}

	    public event EventHandler CanExecuteChanged;

	    public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            viewModel.MoveToLastPage();
        }
    }
}
