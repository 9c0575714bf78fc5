using System.Windows;

namespace CustomElements.Extensions
{
    public static class TemplateExtensions
    {
        /// <summary>
        /// Two templates count as the same view when the resource under the key (for example
        /// "TemplateSign") is equal in both.
        /// </summary>
        public static bool EqualsByResource(this FrameworkTemplate template, FrameworkTemplate other, object resourceKey)
        {
            if (other == null) return false;

            return Equals(template.Resources[resourceKey], other.Resources[resourceKey]);
        }
    }
}
