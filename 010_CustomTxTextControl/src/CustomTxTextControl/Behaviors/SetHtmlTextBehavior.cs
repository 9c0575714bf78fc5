/*
 * Keeps a bindable HTML string and the attached editor in step in both directions. A change to
 * DocumentHtml loads that HTML into the editor on a delay, or resets the editor when the value
 * becomes empty. Focus loss, a document file change or detaching writes the editor's content back
 * into DocumentHtml as HTML. Each of those write-backs raises DocumentLocker around the
 * assignment, so the change callback does not reload text the behavior has just produced. The
 * control's IsTextLoaded flag and the file handler's dirty flag decide whether a load or a save
 * actually runs.
 */
using System;
using System.Threading;
using CustomElements.Validation.Management;
using CustomTxTextControl.TxControl;
using CustomTxTextControl.TxControl.FileHandling;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interactivity;
using TXTextControl;
using TXTextControl.WPF;

namespace CustomTxTextControl.Behaviors
{
    public class SetHtmlTextBehavior : Behavior<TxTextEditUserControl>
    {
        /// <summary>
        /// While true, the DocumentHtml change callback does nothing; this behavior sets it only
        /// around its own assignments to DocumentHtml.
        /// </summary>
        public bool DocumentLocker { get; set; }

        #region DependencyProperty

        public string DocumentHtml
        {
            get { return (string) GetValue(DocumentHtmlProperty); }
            set { SetValue(DocumentHtmlProperty, value); }
        }

        public static readonly DependencyProperty DocumentHtmlProperty = DependencyProperty.Register(
            "DocumentHtml", typeof(string), typeof(SetHtmlTextBehavior), new PropertyMetadata(string.Empty,
                (d, e) =>
                {
                    var behavior = d as SetHtmlTextBehavior;
                    // Changes that arrive before attachment, or while the behavior is writing back
                    // its own HTML, are ignored.
                    if (behavior?.AssociatedObject == null || behavior?.DocumentLocker == true) return;

                    //validation
                    var oldElementValue = e.OldValue as string;
                    var newElementValue = e.NewValue as string;

                    //clear
                    if (!string.IsNullOrEmpty(oldElementValue) && string.IsNullOrEmpty(newElementValue))
                    {
                        // A value going from non-empty to null or empty starts a new empty
                        // document instead of loading, and an empty-to-empty change does nothing.
                        ClearHtml(behavior.AssociatedObject);
                        return;
                    }

                    //load new value
                    if (!string.IsNullOrEmpty(newElementValue) && newElementValue != oldElementValue)
                    {
                        // A new value replaces whatever the editor holds, so the loaded flag is reset.
                        behavior.AssociatedObject.IsTextLoaded = false;
                        // The retry depth starts at 1, and LoadHtml stops once it passes 10, so
                        // one value gets at most ten load attempts.
                        LoadHtml(behavior.AssociatedObject, newElementValue, 1);
                    }
                }));

        
        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null) return;
            AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            AssociatedObject.LostFocus += this.AssociatedObject_LostFocus;
            AssociatedObject.FileHandler.DocumentFileChanged += this.FileHandlerOnDocumentFileChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject == null) return;
            AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            AssociatedObject.LostFocus -= this.AssociatedObject_LostFocus;
            AssociatedObject.FileHandler.DocumentFileChanged -= this.FileHandlerOnDocumentFileChanged;
            // Runs a forced save, so the bound value holds the editor's content even when the
            // dirty flag is clear at detach time.
            SaveDocument(strong: true);
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(DocumentHtml)) return;
            // Loads the bound HTML once the control has loaded, unless an earlier load already
            // succeeded and set IsTextLoaded.
            if (!AssociatedObject.IsTextLoaded && !string.IsNullOrEmpty(DocumentHtml))
                LoadHtml(AssociatedObject, this.DocumentHtml, 1);
        }

        private void FileHandlerOnDocumentFileChanged(object sender, DocumentFileChangedEventArgs e)
        {
            // For an empty document, only the bound value is cleared, under the lock, so ClearHtml
            // is not triggered again; any other file is written back regardless of the dirty flag,
            // and validation runs in both cases.
            if (e.IsEmpty)
            {
                this.DocumentLocker = true;
                this.DocumentHtml = string.Empty;
                this.DocumentLocker = false;
            }
            else
                SaveDocument(strong: true);
            ValidationManager.ValidateElement(this.AssociatedObject);
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only a dirty document is saved on focus loss, and that normal save clears the flag
            // afterwards.
            if (this.AssociatedObject.FileHandler.IsDocumentDirty)
                this.SaveDocument();
        }

        /// <summary>
        /// A strong save skips the dirty check and leaves the dirty flag as it was; a normal save
        /// needs the flag set and clears it after exporting.
        /// </summary>
        private void SaveDocument(bool strong = false)
        {
            try
            {
                // An editor with no text maps to an empty bound value, written only if the value
                // is not already empty, and this check runs before the dirty check.
                if (string.IsNullOrEmpty(this.AssociatedObject.TextEditControlElement.Text))
                {
                    if (string.IsNullOrEmpty(this.DocumentHtml)) return;
                    this.DocumentLocker = true;
                    this.DocumentHtml = string.Empty;
                    this.DocumentLocker = false;
                    return;
                }
                if (!strong && !this.AssociatedObject.FileHandler.IsDocumentDirty) return;

                // Styles and images are written inline, so the whole document fits in the one HTML
                // string stored in DocumentHtml.
                var saveSettings = new SaveSettings()
                {
                    CssSaveMode = CssSaveMode.InlineStyle | CssSaveMode.IntermediateLayer,
                    ImageSaveMode = ImageSaveMode.Inline,
                    SaveDocumentBackColor = true,
                    OmittedContent = OmittedContent.None
                };

                this.AssociatedObject.TextEditControlElement.Save(out string documentHtml,
                    StringStreamType.HTMLFormat,
                    saveSettings);

                if (!strong) this.AssociatedObject.FileHandler.IsDocumentDirty = false;

                this.DocumentLocker = true;
                this.DocumentHtml = documentHtml;
                this.DocumentLocker = false;
            }
            catch (Exception)
            {
                //safety
            }
        }

        /// <summary>
        /// Starts a new empty document and clears IsTextLoaded, so the next non-empty value is
        /// loaded again rather than skipped.
        /// </summary>
        private static void ClearHtml(TxTextEditUserControl userControl)
        {
            try
            {
                userControl.FileHandler.New();
                userControl.IsTextLoaded = false;
                ValidationManager.ValidateElement(userControl);
            }
            catch (Exception)
            {
                //safety
            }
        }

        /// <summary>
        /// Waits 200 ms on a pool thread, then loads on the editor's dispatcher at DataBind
        /// priority. A failed load queues another attempt with depth plus one. For example, a
        /// string that always fails is tried at depths 1 to 10, each attempt at least 200 ms after
        /// the last, and the call at depth 11 returns at once. IsTextLoaded is checked when the
        /// call is made, not when the dispatcher runs the load.
        /// </summary>
        private static void LoadHtml(TxTextEditUserControl userControl, string documentHtml, int deep)
        {
            if (string.IsNullOrEmpty(documentHtml)) return;
            if (userControl.IsTextLoaded) return;
            if (deep > 10) return;
            var txtControl = userControl.TextEditControlElement;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep(200);
                txtControl?.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                {
                    var loadSettings = new LoadSettings()
                    {
                        ApplicationFieldFormat = ApplicationFieldFormat.MSWord,
                        LoadSubTextParts = true
                    };
                    loadSettings.ReportingMergeBlockFormat =
                        ReportingMergeBlockFormat.NestedMergeFieldsAndImages;
                    loadSettings.LoadImages = true;
                    loadSettings.LoadDocumentBackColor = true;
                    loadSettings.LoadHypertextLinks = true;
                    loadSettings.ValidateFormat = true;

                    try
                    {
                        txtControl.Load(documentHtml, StringStreamType.HTMLFormat,
                            loadSettings);
                        // Clearing the dirty flag stops the next focus loss from writing the HTML
                        // that was just loaded straight back into DocumentHtml.
                        userControl.FileHandler.IsDocumentDirty = false;
                        userControl.IsTextLoaded = true;
                        ValidationManager.ValidateElement(userControl);
                    }
                    catch (Exception){
                        LoadHtml(userControl, documentHtml, deep + 1);
                    }
                }));
            });
        }
    }
}
