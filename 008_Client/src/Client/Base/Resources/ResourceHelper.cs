using System;
using System.Windows;

namespace Client.Base.Resources
{
    /// <summary>
    /// Loads DataTemplates from the resource dictionaries of a view or dialog template folder.
    /// </summary>
    public static class ResourceHelper
    {
        public static string ViewTemplateAddress { get; } = "/Client.Base;component/Resources/Templates/View/";

        public static string DialogTemplatesAddress { get; } = "/Client.Base;component/Resources/Templates/Dialogs/";

        /// <summary>
        /// Null when the key is missing or not a DataTemplate; a bad dictionary name throws.
        /// </summary>
        public static DataTemplate GetViewModelTemplate(string address, string resourceDictionary, object key)
        {
            var dictionary = new ResourceDictionary { Source = new Uri(address + resourceDictionary, UriKind.Relative) };
            return dictionary[key] as DataTemplate;
        }

        public static DataTemplate GetWindowDialogTemplate(string address, string resourceDictionary, object key) => GetViewModelTemplate(address, resourceDictionary, key);
    }
}
