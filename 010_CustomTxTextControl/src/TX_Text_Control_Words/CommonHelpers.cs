/*
 * Inserts and removes page-number fields in the headers and footers of a TX Text Control document.
 * The two insert methods act only when the text part that currently has input is a header or
 * footer, and otherwise return without changing anything. RemovePageNumbers works on the current
 * section instead and reaches all of its headers and footers. License-level exceptions propagate
 * to the caller, while any other exception is shown in a message box titled with the product name.
 */
using System;
using System.IO;
using System.Windows;
using CustomTxTextControl.Resources;
using TXTextControl;
using TXTextControl.DocumentServer;
using TXTextControl.WPF;

namespace TX_Text_Control_Words
{
    public class CommonHelpers
    {
        /// <summary>
        /// Set only by the constructor; every method reads its text parts and sections from this
        /// control.
        /// </summary>
        public TextControl TextControl { get; private set; }
        public CommonHelpers(TextControl textControl)
        {
            TextControl = textControl;
        }
        internal void InsertPageNumber()
        {
            try
            {
                object currentTextPart = TextControl.TextParts.GetItem();

                // When input is in the main text or any other part, no field is added and no
                // message is shown.
                if (!(currentTextPart is HeaderFooter))
                    return;

                var headerFooter = (HeaderFooter)currentTextPart;
                var pageNumberField = new PageNumberField
                {
                    StartNumber = 1,
                    Editable = false,
                    DoubledInputPosition = true,
                    HighlightMode = HighlightMode.Always
                };

                headerFooter.PageNumberFields.Add(pageNumberField);
            }
            catch (TXTextControl.LicenseLevelException ex)
            {
                // A license-level failure is passed on to the caller rather than being swallowed
                // into a message box.
                throw ex;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonData.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        internal void InsertPageNumberWithTotal()
        {
            try
            {
                object currentTextPart = TextControl.TextParts.GetItem();

                if (!(currentTextPart is HeaderFooter))
                    return;

                var headerFooter = (HeaderFooter)currentTextPart;
                var pageNumberField = new PageNumberField
                {
                    StartNumber = 1,
                    Editable = true,
                    DoubledInputPosition = true,
                    HighlightMode = HighlightMode.Always
                };

                headerFooter.PageNumberFields.Add(pageNumberField);

                // Collapses the selection to zero length at Start + Length - 1 of the first field,
                // for example Start 10 and Length 1 give position 10, so the following Text
                // assignment inserts " of " there.
                headerFooter.Selection = new Selection(pageNumberField.Start
                   + pageNumberField.Length - 1, 0);

                headerFooter.Selection.Text = " of ";


                // Default-constructed, so it keeps the field's default start number, editability
                // and highlighting, unlike the first field.
                pageNumberField = new PageNumberField();
                pageNumberField.ShowNumberOfPages = true;
                headerFooter.PageNumberFields.Add(pageNumberField);

                // Places the caret by the same formula, using the total-pages field this time.
                headerFooter.Selection = new Selection(pageNumberField.Start
                    + pageNumberField.Length - 1, 0);

            }
            catch (TXTextControl.LicenseLevelException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonData.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }



        /// <summary>
        /// Compares the lowercased extension, so "Report.DOCX" yields ".docx" and matches, while a
        /// name without an extension yields an empty string and does not.
        /// </summary>
        private bool IsMyFile(String strTarget)
        {
            String strExt = Path.GetExtension(strTarget).ToLower();

            if (strExt == ".rtf" || strExt == ".doc" || strExt == ".docx"
                || strExt == ".tx")
                return true;


            return false;
        }

        internal void RemovePageNumbers()
        {
            try
            {
                var section = TextControl.Sections.GetItem();
                // With no current section there is nothing to clear.
                if (section == null)
                {
                    return;
                }
                // Clears the fields in every header and footer of the section, not just the one
                // that has input.
                foreach (var header in section.HeadersAndFooters)
                {
                    ((HeaderFooter)header).PageNumberFields.Clear(false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonData.ProductName,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

    }
}
