// ReSharper disable once CheckNamespace
namespace UO_Recycle_Bin.Resources
{
    using System;
    using System.Windows;

    /// <summary>
    /// Loads data templates from XAML resource dictionaries in the view-template folder of the UO
    /// Recycle Bin assembly.
    /// </summary>
    public static class ResourceHelper
    {
        private const string ViewTemplateAddress = "/UO Recycle Bin;component/Resources/Templates/View/";

        /// <summary>
        /// A new dictionary is loaded on each call, and the result is null when the key is absent
        /// or not a DataTemplate.
        /// </summary>
        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            var dataTemplateResourceDictionary = new ResourceDictionary
            {
                Source = new Uri(ViewTemplateAddress + resourceDictionary, UriKind.Relative)
            };
            return dataTemplateResourceDictionary[key] as DataTemplate;
        }
    }
}
