/*
 * Resolves view data templates from this assembly's Resources/Templates/View folder by passing
 * that pack base address to the shared client ResourceHelper.
 */
using System.Windows;

namespace TxTemplateLibrary.Resources
{
    public static class ResourceHelper
    {
        private const string ResourcesAddress = "/TxTemplateLibrary;component/Resources/";
        public static string ViewTemplateAddress { get; } = ResourcesAddress + "Templates/View/";

        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key) => Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary, key);
    }
}
