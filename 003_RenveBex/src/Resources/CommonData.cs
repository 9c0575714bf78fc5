/*
 * Static helpers that show modal WPF message boxes for errors, warnings, prompts and yes/no
 * confirmation. The exception overloads flatten an exception and up to a given number of its inner
 * exceptions into one newline-separated message. They then hand that message to the matching
 * string overload. Every call blocks until the user closes the box.
 */
using System;
using System.Windows;

namespace RenveBex.Resources
{
    public static class CommonData
    {
        static CommonData()
        {
        }
        #region Messages

        public static void ErrorMessage(string message, string caption = "Error")
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }


        public static void ErrorMessage(Exception ex, int deep = 0)
        {
            ErrorMessage(ex, "Error", deep);
        }


        /// <summary>
        /// Walks deep levels down the InnerException chain and stops early at the first null. For
        /// example, deep 5 on an exception with one inner exception gives the two messages on
        /// separate lines. ex itself must not be null, since its Message is read first.
        /// </summary>
        public static void ErrorMessage(Exception ex, string caption, int deep = 0)
        {
            var subEx = ex;
            var message = subEx.Message;
            for (int i = 0; i < deep; i++)
            {
                subEx = subEx.InnerException;
                if (subEx == null) break;
                message += Environment.NewLine + subEx.Message;
            }

            ErrorMessage(message, caption);
        }


        public static void WarningMessage(string message, string caption = "Warning")
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }


        public static void WarningMessage(Exception ex, int deep = 0)
        {
            WarningMessage(ex, "Warning", deep);
        }


        /// <summary>
        /// Same chain walk as the error overload, shown with the warning icon.
        /// </summary>
        public static void WarningMessage(Exception ex, string caption, int deep = 0)
        {
            var subEx = ex;
            var message = subEx.Message;
            for (int i = 0; i < deep; i++)
            {
                subEx = subEx.InnerException;
                if (subEx == null) break;
                message += Environment.NewLine + subEx.Message;
            }

            WarningMessage(message, caption);
        }


        /// <summary>
        /// No is the default button; only a Yes answer returns true.
        /// </summary>
        public static bool Confirm(string message, string caption = "")
        {
            return MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                       MessageBoxResult.No) ==
                   MessageBoxResult.Yes;
        }


        public static void PromptMessage(string message, string caption = "Prompt")
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion
    }
}
