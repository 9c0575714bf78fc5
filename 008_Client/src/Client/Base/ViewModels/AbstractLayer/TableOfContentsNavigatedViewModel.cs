using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CustomElements.Commands;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// A table of contents page that loads one page of rows at a time and sorts on the server side
    /// of the view model: From and To are the positions (from 1) of the first and last shown rows
    /// out of TotalCount, as the PageNavigator shows them. A click on a column header of
    /// MainDataGrid sorts by that column (again: the other way round) and reloads from the first
    /// page; OnRefresh orders its rows with SortBy while IsSorted.
    /// </summary>
    public abstract class TableOfContentsNavigatedViewModel : TableOfContentsViewModel
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(nameof(From), typeof(int), typeof(TableOfContentsNavigatedViewModel), new PropertyMetadata(1));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(nameof(To), typeof(int), typeof(TableOfContentsNavigatedViewModel), new PropertyMetadata(0));
        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register(nameof(TotalCount), typeof(int), typeof(TableOfContentsNavigatedViewModel), new PropertyMetadata(0));

        private readonly List<SortDescription> _sortDescriptions = new List<SortDescription>();

        static TableOfContentsNavigatedViewModel()
        {
            MainDataGridProperty.OverrideMetadata(typeof(TableOfContentsNavigatedViewModel), new PropertyMetadata((d, e) =>
            {
                var viewModel = (TableOfContentsNavigatedViewModel)d;
                if (e.OldValue is DataGrid oldGrid)
                    oldGrid.Sorting -= viewModel.MainDataGrid_Sorting;
                if (e.NewValue is DataGrid newGrid)
                    newGrid.Sorting += viewModel.MainDataGrid_Sorting;
                viewModel.SetSortedColumns();
            }));
        }

        protected TableOfContentsNavigatedViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            NavigationCommand.Executed += NavigationCommand_Executed;
        }

        public int From
        {
            get => (int)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public int To
        {
            get => (int)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }

        public int TotalCount
        {
            get => (int)GetValue(TotalCountProperty);
            set => SetValue(TotalCountProperty, value);
        }

        /// <summary>
        /// Rows a page holds.
        /// </summary>
        protected virtual int PageListSize { get; set; } = 20;

        /// <summary>
        /// The PageNavigator's command, with "Previous" or "Next" as its argument.
        /// </summary>
        public ModelCommand NavigationCommand { get; } = new ModelCommand();

        public bool IsSorted => _sortDescriptions.Any();

        /// <summary>
        /// The key to order rows of type T by the sorted columns (their SortMemberPath).
        /// </summary>
        protected Func<T, SortKey> SortBy<T>()
        {
            var sortDescriptions = _sortDescriptions.ToList();
            return item => SortKey.Create(item, sortDescriptions);
        }

        /// <summary>
        /// Shows the sort arrows on the columns of the (possibly rebuilt) grid.
        /// </summary>
        protected void SetSortedColumns()
        {
            if (MainDataGrid == null)
                return;
            foreach (var column in MainDataGrid.Columns)
            {
                var sorted = _sortDescriptions.Where(d => d.PropertyName == column.SortMemberPath).ToList();
                column.SortDirection = sorted.Any() ? sorted[0].Direction : (ListSortDirection?)null;
            }
        }

        private void MainDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            var path = e.Column.SortMemberPath;
            if (string.IsNullOrEmpty(path) || State != ViewModelState.idle)
                return;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            _sortDescriptions.Clear();
            _sortDescriptions.Add(new SortDescription(path, direction));
            From = 1;
            Refresh(SearchObject);
        }

        private void NavigationCommand_Executed(object sender, DoWorkEventArgs e)
        {
            switch (e.Argument as string)
            {
                case "Next" when To < TotalCount:
                    From += PageListSize;
                    break;
                case "Previous" when From > 1:
                    From = Math.Max(1, From - PageListSize);
                    break;
                default:
                    return;
            }
            Refresh(SearchObject);
        }
    }
}
