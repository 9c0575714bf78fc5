/*
 * Lets a user edit the memo text of one claim or predetermination header and write it back to the
 * database. The constructor that takes a header fills in the title, the memo text and the
 * remaining-character counter. A change callback on DocumentMemo keeps that counter current as the
 * text is edited. Saving picks a table by request type, finds the row by Id and stores the trimmed
 * memo. The dialog closes whether or not the save succeeded.
 */
using System;
using System.Data.Entity;
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Models;
using eClaim.Resources;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for EditMemoDialog.xaml
    /// </summary>
    public partial class EditMemoDialog : AbstractDialog

    {
        // حداکثر طول
        private const int MaxMemoLength = 1000;

        /// <summary>
        /// Suffix placed after the remaining count in InformationString.
        /// </summary>
        private const string CharactersRemaining = "characters remaining";

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(eClaimInvoiceAndPredeterminationHeader), typeof(EditMemoDialog),
            new PropertyMetadata(null));

        public eClaimInvoiceAndPredeterminationHeader Document
        {
            get { return (eClaimInvoiceAndPredeterminationHeader)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        public static readonly DependencyProperty DocumentMemoProperty = DependencyProperty.Register(
            "DocumentMemo", typeof(string), typeof(EditMemoDialog),
            new PropertyMetadata(new PropertyChangedCallback((d, e) =>
            {
                // The callback is static, so the dialog instance is taken from d; a null new value
                // leaves the counter unchanged.
                var dialog = d as EditMemoDialog;

                if (e.NewValue != null && dialog != null)
                {
                    // Uses the literal 1000, the same value as MaxMemoLength; for example, a
                    // 250-character memo gives "750 characters remaining".
                    dialog.InformationString = string.Format("{0} {1}", 1000 - ((string)e.NewValue).Length,
                        CharactersRemaining);
                }
            })));

        public string DocumentMemo
        {
            get { return (string)GetValue(DocumentMemoProperty); }
            set { SetValue(DocumentMemoProperty, value); }
        }

        public static readonly DependencyProperty InformationStringProperty = DependencyProperty.Register(
            "InformationString", typeof(string), typeof(EditMemoDialog),
            new PropertyMetadata(null));

        public string InformationString
        {
            get { return (string)GetValue(InformationStringProperty); }
            set { SetValue(InformationStringProperty, value); }
        }

        public EditMemoDialog()
        {
            InitializeComponent();
        }

        // سازنده کلاس
        public EditMemoDialog(eClaimInvoiceAndPredeterminationHeader documentHeader)
        {
            // The next line reads RequestType and DocumentId through Document, so the header
            // passed in must not be null.
            Document = documentHeader;
            Title = @"Edit memo (" + Document.RequestType + "" + @" " + Document.DocumentId + @")";
            // A null comment becomes an empty string so that Length can be read on the next line;
            // this assignment also fires the change callback, which computes the same counter
            // text.
            DocumentMemo = documentHeader?.DocumentComments != null ? documentHeader.DocumentComments : string.Empty;
            InformationString = string.Format("{0} {1}", MaxMemoLength - DocumentMemo.Length, CharactersRemaining);
            // Renames the discard command from the base dialog to "Cancel" before the XAML is
            // loaded.
            DiscardCommand.Name = "Cancel";
            InitializeComponent();
        }

        // ایجاد نتیجه دیالوگ
        public bool Result
        {
            get;
            private set;
        }

        protected override void OnSave(object commandParameter,
            DialogState currentState)
        {
            try
            {
                // ذخیره سازی مموو در پایگاه داده
                using (UniversalCPRContext dbContext = new UniversalCPRContext())
                {
                    // Only the exact value "Claim" updates InvoceGeneralInfoes.InvoiceComments;
                    // any other request type updates PaperWorks.PComments.
                    if (Document.RequestType == "Claim")
                    {
                        var refClaim = dbContext.InvoceGeneralInfoes.Find(Document.Id);
                        // Find returns null when no row has this Id; the memo is then not stored,
                        // but SaveChanges still runs and Result still becomes true.
                        if (refClaim != null)
                        {
                            // Trim removes surrounding whitespace; a null memo is stored as null.
                            refClaim.InvoiceComments = DocumentMemo?.Trim();
                        }
                    }
                    else
                    {
                        var refPreDetermination = dbContext.PaperWorks.Find(Document.Id);
                        if (refPreDetermination != null)
                        {
                            refPreDetermination.PComments = DocumentMemo?.Trim();
                        }
                    }

                    dbContext.SaveChanges();

                    // Reached only after SaveChanges returns, so Result stays false if any step
                    // above throws.
                    Result = true;
                }
            }
            catch (Exception exception)
            {
                // Lookup and save errors are shown to the user instead of being rethrown, and the
                // dialog then closes with Result false.
                CommonData.ErrorMessage(exception); //Show Exception
            }

            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Closes without touching the database, so Result stays false.
            Close();
        }
    }
}
