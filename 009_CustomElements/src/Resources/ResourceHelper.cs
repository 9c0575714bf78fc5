using System;
using System.Windows;

namespace CustomElements.Resources
{
    public static class ResourceHelper
    {
        private const string ValidationStylesAddress = "/CustomElements;component/Resources/ValidationStyles/";

        /// <summary>
        /// Loads the dictionary anew on each call; a key that is missing or not a Style gives null.
        /// </summary>
        public static Style GetValidationStyle(string resourceDictionary, object key)
        {
            var dictionary = new ResourceDictionary
            {
                Source = new Uri(ValidationStylesAddress + resourceDictionary, UriKind.Relative)
            };
            return dictionary[key] as Style;
        }

        /// <summary>
        /// A style based on the first (or on the element's implicit style when it is null) that
        /// adds the setters and triggers of the second.
        /// </summary>
        public static Style MergeStyles(Style style, Style addedStyle)
        {
            if (addedStyle == null) return style;

            var targetType = style != null && addedStyle.TargetType.IsAssignableFrom(style.TargetType) ? style.TargetType : addedStyle.TargetType;
            var merged = new Style(targetType, style ?? addedStyle.BasedOn);
            foreach (var setter in addedStyle.Setters) merged.Setters.Add(setter);
            foreach (var trigger in addedStyle.Triggers) merged.Triggers.Add(trigger);
            return merged;
        }
    }
}
