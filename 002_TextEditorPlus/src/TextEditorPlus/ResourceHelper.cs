/*
 * Looks up a WPF Style by key in a style dictionary from the SolnoVel assembly. A new dictionary
 * is loaded on each call, and a missing key or a non-Style resource returns null.
 */
using System;
using System.Windows;

namespace TextEditorPlus
{
    public static class ResourceHelper
    {
        public const string styleAddress = @"/SolnoVel;component/Resources/Styles/";

        public static Style GetStyle(object key)
        {
            ResourceDictionary styleResources = new ResourceDictionary() ;
            styleResources.Source = new Uri(@"/SolnoVel;component/Resources/Styles/AdditionalControlStyles.xaml", UriKind.Relative);
            return styleResources[key] as Style;
        }
    }
}
