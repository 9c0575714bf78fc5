/*
 * Loads a resource dictionary by file name from the Resources/Templates/View folder of the
 * Universal Backup assembly and returns one entry by key. The entry is cast to DataTemplate or
 * FrameworkElement, and the as cast gives null when it is of another type. Each call loads a new
 * dictionary.
 */
using System;
using System.Windows;

namespace BackupManagerApp.Resources
{
    public static class ResourceHelper
    {
        private const string ViewTemplateAddress = "/Universal Backup;component/Resources/Templates/View/";
        public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
        {
            return new ResourceDictionary { Source = new Uri(ViewTemplateAddress + resourceDictionary, UriKind.Relative) }[key] as DataTemplate;
        }

        /// <summary>
        /// Uses the fixed key NoteViewer; the overload below takes any key.
        /// </summary>
        public static FrameworkElement GetNoteViewer(string resourceDictionary)
        {
            return new ResourceDictionary { Source = new Uri(ViewTemplateAddress + resourceDictionary, UriKind.Relative) }["NoteViewer"] as FrameworkElement;
        }

        public static FrameworkElement GetNoteViewer(string resourceDictionary, object key)
        {
            return new ResourceDictionary { Source = new Uri(ViewTemplateAddress + resourceDictionary, UriKind.Relative) }[key] as FrameworkElement;
        }
    }
}
