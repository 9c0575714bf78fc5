/*
 * Builds relative pack URIs under the application's Resources folder. View templates are looked up
 * through Client.Base under Templates/View, and validation styles are loaded here from a named
 * dictionary file.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DaltaVel.Resources
{
    public static class ResourceHelper
    {
        private const string ResourcesAddress = "/eBroadcast;component/Resources/";
        /// <summary>
        /// Resolves to '/eBroadcast;component/Resources/Templates/View/'.
        /// </summary>
        public static string ViewTemplateAddress { get; } = ResourcesAddress + "Templates/View/";

        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            return Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary, key);
        }

        // Validation
        public static Style GetValidationStyle(string resourceDictionary, object key)
        {
            // A new dictionary is loaded on every call from ResourcesAddress plus the given file
            // name, e.g. 'Validation.xaml' becomes
            // '/eBroadcast;component/Resources/Validation.xaml'.
            var dictionary = new ResourceDictionary
            {
                Source = new Uri(ResourcesAddress + resourceDictionary, UriKind.Relative)
            };
            // An entry that is not a Style yields null instead of an exception.
            return dictionary[key] as Style;
        }
    }
}
