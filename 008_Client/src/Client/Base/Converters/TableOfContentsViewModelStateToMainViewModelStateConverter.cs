using System;
using System.Globalization;
using System.Windows.Data;
using Client.Base.ViewModels.AbstractLayer;

namespace Client.Base.Converters
{
    /// <summary>
    /// Page state to shell state: adding and editing become changing; no page is idle.
    /// </summary>
    public class TableOfContentsViewModelStateToMainViewModelStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as TableOfContentsViewModel.ViewModelState?)
            {
                case TableOfContentsViewModel.ViewModelState.busy:
                    return MainViewModelState.busy;
                case TableOfContentsViewModel.ViewModelState.adding:
                case TableOfContentsViewModel.ViewModelState.editing:
                    return MainViewModelState.changing;
                default:
                    return MainViewModelState.idle;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
