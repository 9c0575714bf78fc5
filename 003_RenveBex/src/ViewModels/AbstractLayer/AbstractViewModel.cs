/*
 * Base for view models, built on DependencyObject so CurrentTemplate is a bindable dependency
 * property through which each subclass names the DataTemplate that renders it.
 */
using System.Windows;

namespace RenveBex.ViewModels.AbstractLayer
{
    public abstract class AbstractViewModel : DependencyObject
    {
        #region Propeties

        public static readonly DependencyProperty CurrentTemplateProperty = DependencyProperty.Register(
            "CurrentTemplate", typeof(DataTemplate), typeof(AbstractViewModel),
            new PropertyMetadata(default(DataTemplate)));

        public DataTemplate CurrentTemplate
        {
            get { return (DataTemplate) GetValue(CurrentTemplateProperty); }
            set { SetValue(CurrentTemplateProperty, value); }
        }

        #endregion
    }
}
