/*
 * Collects app-wide helpers: a key lookup into the generated TxTextControlResources resource
 * manager, the product name read from the executing assembly's attributes, a DPI constant, and
 * modal WPF message boxes for errors, warnings, yes/no confirmation and plain prompts. The
 * exception overloads walk the InnerException chain to a caller-chosen depth and show the joined
 * messages in one box.
 */
using System;
using System.Reflection;
using System.Windows;

namespace CustomTxTextControl.Resources
{
    public static class CommonData
    {
        /// <summary>
        /// One shared indexer instance, so callers write CommonData.Resources["key"] to fetch a
        /// localized string.
        /// </summary>
        public static ResourcesIndexer Resources { get; private set; } = new ResourcesIndexer();

        static CommonData()
        {
        }

        /// <summary>
        /// Looked up through reflection on every access rather than cached.
        /// </summary>
        public static string ProductName => ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product;

        /// <summary>
        /// 96 is WPF's number of device-independent units per inch.
        /// </summary>
        public const float m_DPI = 96;

        public static void ErrorMessage(string message, string caption = "Error") =>
            MessageBox.Show(message
                                    , caption
                                    , MessageBoxButton.OK
                                    , MessageBoxImage.Error
                                    );

        public static void ErrorMessage(Exception ex, int deep = 0) => ErrorMessage(ex, "Error", deep);

        /// <summary>
        /// Shows the outer message plus up to deep inner messages, one per line; for example deep =
        /// 2 on a chain A → B yields "A\nB", because the loop stops when B has no inner exception.
        /// A deep of 0 or below shows only the outer message.
        /// </summary>
        public static void ErrorMessage(Exception ex, string caption, int deep = 0)
        {
            var current = ex;
            var msg = current.Message;
            for (int ii = 0; ii < deep; ii++)
            {
                current = current.InnerException;
                if (current == null) break;
                msg += Environment.NewLine + current.Message;
            }

            MessageBox.Show(msg
                                    , caption
                                    , MessageBoxButton.OK
                                    , MessageBoxImage.Error
                                    );
        }

        public static void WarningMessage(string message, string caption = "Warning") =>
            MessageBox.Show(message
                                    , caption
                                    , MessageBoxButton.OK
                                    , MessageBoxImage.Warning
                                    );

        public static void WarningMessage(Exception ex, int deep = 0) => WarningMessage(ex, "Warning", deep);

        /// <summary>
        /// Same chain walk as ErrorMessage, only with the warning icon and caption.
        /// </summary>
        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            var current = ex;
            var msg = current.Message;
            for (int ii = 0; ii < deep; ii++)
            {
                current = current.InnerException;
                if (current == null) break;
                msg += Environment.NewLine + current.Message;
            }

            MessageBox.Show(msg
                                    , caption
                                    , MessageBoxButton.OK
                                    , MessageBoxImage.Warning
                                    );
        }

        /// <summary>
        /// No is the default button, and only an explicit Yes returns true.
        /// </summary>
        public static bool Confirm(string message, string caption = "")
        {
            var confirming = MessageBox.Show(message
                                                    , caption
                                                    , MessageBoxButton.YesNo
                                                    , MessageBoxImage.Question
                                                    , MessageBoxResult.No
                                                    );

            return confirming == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Informational box whose result is not used.
        /// </summary>
        public static void PromptMessage(string message, string caption = "Prompt")
        {
            var confirming = MessageBox.Show(message
                                                    , caption
                                                    , MessageBoxButton.OK
                                                    , MessageBoxImage.Asterisk
                                                    );
        }
    }

    public class ResourcesIndexer
    {
        /// <summary>
        /// ResourceManager.GetString returns null for a key it does not know.
        /// </summary>
        public string this[string index] => Properties.TxTextControlResources.ResourceManager.GetString(index);
    }
}
