/*
 * Turns short names into pack URIs and display values for the eClaims UI. The two template methods
 * add this module's own template folder and pass the lookup to the shared base ResourceHelper. The
 * delivery status part uses three fixed tables keyed by the same six status strings, giving text,
 * icon path and colour. An unknown or null status gives an empty string or a transparent colour.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace eClaim.Resources
{
    /// <summary>
    /// Represents resource helper
    /// </summary>
    public static class ResourceHelper
    {

        #region Constants

        /// <summary>
        /// Resources address
        /// </summary>
        private const string ResourcesAddress = "/eClaim;component/Resources/";

        /// <summary>
        /// Gets view templates address
        /// </summary>
        public static string ViewTemplateAddress { get; } = ResourcesAddress + "Templates/View/";

        /// <summary>
        /// Gets DialogTemplatesAddress
        /// </summary>
        private static string DialogTemplatesAddress { get; } = ResourcesAddress + "Templates/Dialogs/";


        #endregion


        /// <summary>
        /// Gets data template by resource dictionary and key
        /// </summary>
        /// <param name="resourceDictionary">resource dictionary</param>
        /// <param name="key">key</param>
        /// <returns>data template</returns>
        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            // Resolves under ResourcesAddress + "Templates/View/", so resourceDictionary is a path
            // relative to that folder.
            return Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary, key);
        }

        /// <summary>
        /// Gets date template by resource dictionary and key 
        /// </summary>
        /// <param name="resourceDictionary">resource dictionary</param>
        /// <param name="key">key</param>
        /// <returns>data template</returns>   
        public static DataTemplate GetWindowDialogTemplate(string resourceDictionary, object key)
        {
            // Same as GetViewModelTemplate, but under the Templates/Dialogs/ folder, which is
            // private to this class.
            return Client.Base.Resources.ResourceHelper.GetWindowDialogTemplate(DialogTemplatesAddress, resourceDictionary, key);
        }

        #region DeliveryStatus


        /// <summary>
        /// Three keys are short codes and three are full status strings used as their own text, for
        /// example "AA" maps to "Partially Approved" and "Void" to "Void". The default comparer is
        /// used, so keys are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> DeliveryStatusTexts = new Dictionary<string, string>() 
        { 
            {"AS", "Approved"}, 
            {"AA", "Partially Approved"},  
            {"AR", "Not Approved"},
            {"Successfully Delivered", "Successfully Delivered"},        
            {"Void", "Void"}, 
            {"Submission Failed", "Submission Failed"} 
        };

        /// <summary>
        /// Icon paths point into the Client.Base assembly's images, not into this module. "AR" and
        /// "Submission Failed" share the same icon.
        /// </summary>
        private static readonly Dictionary<string, string> DeliveryStatusIcons = new Dictionary<string, string>()
        {
            {"AS", "/Client.Base;component/Resources/Images/Green/chevron-down-round_green.png"},
            {"AA", "/Client.Base;component/Resources/Images/Green/checkmark-circle-green.png"},
            {"AR", "/Client.Base;component/Resources/Images/Brown/cancel_1_brown.png"},
            {"Successfully Delivered", "/Client.Base;component/Resources/Images/Green/successfully-delivered.png"},
            {"Void", "/Client.Base;component/Resources/Images/Brown/cancel_brown.png"},
            {"Submission Failed", "/Client.Base;component/Resources/Images/Brown/cancel_1_brown.png"}
        };

        /// <summary>
        /// Only two colours are used: "AS", "AA" and "Successfully Delivered" share one, and "AR",
        /// "Void" and "Submission Failed" share the other. They are parsed once, when the type is
        /// initialised.
        /// </summary>
        private static readonly Dictionary<string, Color> DeliveryStatusColors = new Dictionary<string, Color>()
        {
            {"AS", (Color) ColorConverter.ConvertFromString("#349464")},
            {"AA", (Color) ColorConverter.ConvertFromString("#349464")},
            {"AR", (Color) ColorConverter.ConvertFromString("#B7523D")},
            {"Successfully Delivered", (Color) ColorConverter.ConvertFromString("#349464")},
            {"Void", (Color) ColorConverter.ConvertFromString("#B7523D")},
            {"Submission Failed", (Color) ColorConverter.ConvertFromString("#B7523D")}
        };

        public static string GetDeliveryStatusText(string key)
        {
            string returnValue = string.Empty;

            // The null check is needed because ContainsKey throws on a null key. For example, "AS"
            // returns "Approved", while "as" or null returns an empty string.
            if (key != null && DeliveryStatusTexts.ContainsKey(key))
            {
                returnValue = DeliveryStatusTexts[key];
            }

            return returnValue;
        }

        public static string GetDeliveryStatusIconPath(string key)
        {
            string returnValue = string.Empty;

            if (key != null && DeliveryStatusIcons.ContainsKey(key))
            {
                returnValue = DeliveryStatusIcons[key];
            }

            return returnValue;
        }

        /// <summary>
        /// Returns Colors.Transparent for an unknown or null status, so an unmatched row shows no
        /// tint.
        /// </summary>
        public static Color GetDeliveryStatusColor(string key)
        {
            Color returnValue = Colors.Transparent;

            if (key != null && DeliveryStatusColors.ContainsKey(key))
            {
                returnValue = DeliveryStatusColors[key];
            }

            return returnValue;
        }

        #endregion

    }
}
