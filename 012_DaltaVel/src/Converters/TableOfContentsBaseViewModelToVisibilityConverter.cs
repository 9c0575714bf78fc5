/*
 * Shows an element only when the value is a TableOfContentsViewModel. A string parameter narrows
 * this further, because the parameter must then appear in the runtime type name. Otherwise the
 * result is Hidden, which still reserves layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Client.Base;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;

namespace DaltaVel.Converters
{
    public class TableOfContentsBaseViewModelToVisibilityConverter : IValueConverter
    {

        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var retVal = Visibility.Hidden;
            var viewModel = value as TableOfContentsViewModel;
            var type = parameter as string;
            if (!string.IsNullOrEmpty(type))
            {
                var typeName = viewModel == null ? string.Empty : viewModel.GetType().Name;
                // The match is a case-sensitive substring test. For example, with parameter
                // "Chapter", a type named "ChapterTableOfContentsViewModel" gives Visible. A null
                // view model leaves typeName empty, so the result is Hidden.
                if (typeName.Contains(type))
                    retVal = Visibility.Visible;
            }
            else
            {
                if(viewModel != null)
                    retVal = Visibility.Visible;
            }


            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
