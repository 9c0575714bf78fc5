/*
 * Keeps the pack URI folders for this assembly's view and dialog templates. DataTemplates are
 * found by passing a folder, a resource dictionary path relative to it and a key to the base
 * ResourceHelper.
 */
using System.Windows;

namespace ZentaNex.Resources
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Public so view models such as GlobalSettingsWrapperViewModel can expose the same folder.
        /// </summary>
        public static string ViewTemplateAddress { get; } = "/Universal eClaims;component/Resources/Templates/View/";
        private static string DialogTemplatesAddress { get; } = "/Universal eClaims;component/Resources/Templates/Dialogs/";

        private const string ResourcesAddress = "/Universal eClaims;component/Resources/";

        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            return Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary,
                key);
        }

        public static DataTemplate GetWindowDialogTemplate(string resourceDictionary, object key)
        {
            return Client.Base.Resources.ResourceHelper.GetWindowDialogTemplate(DialogTemplatesAddress, resourceDictionary, key);
        }
    }
}
