/*
 * Builds pack URIs to this assembly's XAML template folders and passes them, with a dictionary
 * name and key, to the matching Client.Base ResourceHelper lookups.
 */
using System.Windows;
using Client.Base.Resources;

namespace Hcai.Resources
{
    /// <summary>
    /// Вспомогательный класс для работы с ресурсами
    /// </summary>
    public static class ResourceHelper
    {
        #region Constants and Fields

        /// <summary>
        /// Root of both template folders, given as a component path inside the Hcai assembly.
        /// </summary>
        private const string ResourcesAddress = "/Hcai;component/Resources/";

        public static string ViewTemplateAddress { get; } = ResourcesAddress + "Templates/View/";

        private static string DialogTemplatesAddress { get; } = ResourcesAddress + "Templates/Dialogs/";

        #endregion

        #region Get

        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            // View templates resolve under Templates/View and dialog templates under
            // Templates/Dialogs. Lookup and missing-key behaviour are handled by the base helper.
            return Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary, key);
        }


        /// <summary>
        /// Получить шаблон диалогового окна
        /// </summary>
        /// <param name="resourceDictionary">Имя словаря</param>
        /// <param name="key">Ключ</param>
        /// <systemOwner>None</systemOwner>
        public static DataTemplate GetWindowDialogTemplate(string resourceDictionary, object key)
        {
            return Client.Base.Resources.ResourceHelper.GetWindowDialogTemplate(DialogTemplatesAddress, resourceDictionary, key);
        }

        #endregion
    }
}
