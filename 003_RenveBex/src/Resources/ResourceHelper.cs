/*
 * Loads DataTemplates from XAML resource dictionaries in the assembly's view template folder, so
 * view models can pick the template that renders them.
 */
using System;
using System.Windows;

namespace RenveBex.Resources
{
    public static class ResourceHelper
    {
        #region Constants

        public const string ResourcesAddress = "/RenveBex;component/Resources/";

        private const string ViewTemplateAddress = "/RenveBex;component/Resources/Templates/View/";

        #endregion

        #region Data Templates

        /// <summary>
        /// Builds a relative pack path, so "MainView.xaml" resolves to
        /// /RenveBex;component/Resources/Templates/View/MainView.xaml. A new dictionary is loaded
        /// on each call, and a missing key or a value that is not a template gives null.
        /// </summary>
        public static DataTemplate GetModelTemplate(string resourceDictionary, object key)
        {
            return
                new ResourceDictionary
                    {
                        Source = new Uri(ViewTemplateAddress + resourceDictionary, UriKind.Relative)
                    }[key] as
                    DataTemplate;
        }

        #endregion
    }
}
