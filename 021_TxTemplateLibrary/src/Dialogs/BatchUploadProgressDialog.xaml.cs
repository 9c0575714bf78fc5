/*
 * Uploads an array of template sources one at a time on a thread-pool thread and reports progress
 * through dependency properties that the dialog's templates bind to. The constructor sets the
 * progress maximum to the document count. StartBatchProgress resets state and queues a worker that
 * calls ClientService.UploadTemplate for each document, posting each count step to the dialog's
 * dispatcher and stopping at the first failure. The worker then switches to the application
 * dispatcher, collects the documents that received a positive Id and picks a completed,
 * connection-error or upload-error view. The _inProcess flag is set before the worker starts and
 * cleared in its final UI update; ProgressDialogOnClosing uses it to cancel closing while uploads
 * run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using TxTemplateLibrary.Resources;
using TxTemplateLibrary.Vm;

namespace TxTemplateLibrary.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для BatchUploadProgressDialog.xaml
    /// </summary>
    public partial class BatchUploadProgressDialog
    {
        public NamedModelCommand PreviewSummaryCommand { get; private set; } = new NamedModelCommand { Name = "Preview Summary" };
        public NamedModelCommand LabelsCommand { get; private set; } = new NamedModelCommand { Name = "Apply labels" };
        /// <summary>
        /// Cleared at each start and filled on the UI thread after the worker ends, with new view
        /// models that carry only the Id and TemplateName of each document whose Id is above zero.
        /// </summary>
        public List<TxTemplateSourceVm> UploadedDocInfos { get; } = new List<TxTemplateSourceVm>();
        public BatchUploadProgressDialog(TxTemplateSourceVm[] docs)
        {
            InitializeComponent();

            _docs = docs;

            // Kept so that CalculateProgressInfo(int) can switch back to the progress view; the
            // as-cast gives null if the resource is not a DataTemplate.
            _defaultStatusTemplate = Resources["ProgressTemplate"] as DataTemplate;

            DiscardCommand.Name = "Close";
            StatusTemplate = _defaultStatusTemplate;
            Title = "Uploading progress...";

            // For three documents the progress runs from 0 to 3, one step per successful upload.
            MaximumValue = _docs.Length;

            PreviewSummaryCommand.Executed += PreviewSummaryCommand_Executed;

            LabelsCommand.Executed += LabelsCommandOnExecuted;
        }

        private readonly DataTemplate? _defaultStatusTemplate;
        private readonly TxTemplateSourceVm[] _docs;

        private void ProgressDialogOnClosing(object? sender, CancelEventArgs e)
        {
            // Closing is refused while the worker is running.
            e.Cancel = _inProcess;
        }

        private void LabelsCommandOnExecuted(object? sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Ends the dialog with a true result, as against OnDiscard, which sets false.
            DialogResult = true;
        }

        private void CalculateProgressInfo(int value)
        {
            // Restores the progress view if a result view was set earlier, for example by an
            // earlier run.
            if (StatusTemplate != _defaultStatusTemplate)
                StatusTemplate = _defaultStatusTemplate;

            Value = value;

            // With MaximumValue 5, after the second success this reads "2 of 5 being
            // processed...".
            ProgressInfo = $"{Value} of {MaximumValue} being processed...";
        }

        private void CalculateProgressInfo(int uploaded, int notUploaded)
        {
            UploadedCount = uploaded;

            ProgressInfo = string.Empty;

            // The uploaded count decides the view first, so any success shows the completed view
            // even if ErrorMessage was set by a later failure.
            if (UploadedCount > 0)
            {
                StatusTemplate = Resources["CompletedTemplate"] as DataTemplate;

                Title = "Uploading result";

                EnableLabels = UploadedCount > 0;
            }
            else
            {
                // With nothing uploaded, a non-empty ErrorMessage selects an error view, while an
                // empty one, as with an empty document array, still shows the completed view with
                // labels disabled.
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    // The worker sets this flag whenever an upload returns a non-positive Id or an
                    // error message; an exception alone leaves it false and leads to the
                    // upload-error view.
                    if (_connectError)
                    {
                        StatusTemplate = Resources["ConnectErrorTemplate"] as DataTemplate;

                        Title = "Connection error";
                    }
                    else
                    {
                        StatusTemplate = Resources["UploadErrorTemplate"] as DataTemplate;

                        Title = "Uploading error";
                    }
                }
                else
                {
                    StatusTemplate = Resources["CompletedTemplate"] as DataTemplate;

                    Title = "Uploading result";

                    EnableLabels = UploadedCount > 0;
                }
            }
        }

        private void ProgressDialogOnLoaded(object? sender, RoutedEventArgs e)
        {
            StartBatchProgress();
        }

        private bool _inProcess;
        private bool _connectError;
        private void StartBatchProgress()
        {
            // Counters, flags and the uploaded list are reset before the work is queued, so each
            // run starts from zero.
            _inProcess = true;
            AllCount = _docs.Length;
            UploadedCount = 0;
            _connectError = false;
            EnableLabels = false;
            UploadedDocInfos.Clear();

            CalculateProgressInfo(0);
            ErrorMessage = string.Empty;

            // Incremented only inside dispatcher callbacks, so every increment runs on the UI
            // thread.
            var receiveCounter = 0;

            ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        foreach (var doc in _docs)
                        {
                            // Runs off the UI thread, and the returned Id is written onto the
                            // caller's view model, which the final step reads.
                            doc.Id = ClientService.UploadTemplate(doc.TemplateName, doc.FileUnitBytes, out var errMessage);

                            // A non-positive Id or any error text counts as failure and ends the
                            // loop, so the remaining documents are not sent and keep the Id they
                            // already had.
                            if (doc.Id <= 0 || !string.IsNullOrEmpty(errMessage))
                            {
                                Dispatcher?.BeginInvoke(new Action(() =>
                                {
                                    // прервать обработку
                                    _connectError = true;
                                    ErrorMessage = errMessage;
                                    return;
                                }));
                                Thread.Sleep(200);

                                break;
                            }

                            Dispatcher?.BeginInvoke(new Action(() =>
                            {
                                CalculateProgressInfo(++receiveCounter);
                            }));
                        }

                        Thread.Sleep(200);

                        Application.Current.Dispatcher?.Invoke(new Action(() =>
                        {
                            // A document counts as uploaded when its Id is above zero; with Ids
                            // starting at zero, five documents and a failure on the third, two
                            // entries are added and uploaded is 2.
                            foreach (var doc in _docs.Where(c => c.Id > 0).ToArray())
                            {
                                UploadedDocInfos
                                    .Add(new TxTemplateSourceVm
                                    {
                                        Id = doc.Id,
                                        TemplateName = doc.TemplateName
                                    });
                            }

                            var uploaded = UploadedDocInfos.Count;

                            // In that case notUploaded is 5 - 2 = 3.
                            CalculateProgressInfo(uploaded, _docs.Length - uploaded);

                            // Cleared last, after the result view is set, so closing is allowed
                            // again.
                            _inProcess = false;
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the loop or from the final update is shown with
                        // UploadedCount zero and the exception text, and it also re-allows
                        // closing.
                        Application.Current.Dispatcher?.Invoke(new Action(() =>
                        {
                            _inProcess = false;
                            ErrorMessage = ex.Message;
                            CalculateProgressInfo(0, _docs.Length);
                        }));
                    }
                }
            );
        }

        /// <summary>
        /// Setting DialogResult to false closes the dialog with a negative result.
        /// </summary>
        protected override void OnDiscard(object? commandParameter)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Becomes true only when a run ends with at least one upload, and is reset to false at
        /// each start.
        /// </summary>
        public static readonly DependencyProperty EnableLabelsProperty =
            DependencyProperty.Register("EnableLabels", typeof(bool), typeof(BatchUploadProgressDialog), new PropertyMetadata(false));

        public bool EnableLabels
        {
            get { return (bool)GetValue(EnableLabelsProperty); }
            set { SetValue(EnableLabelsProperty, value); }
        }

        /// <summary>
        /// Set to the document count at each start, while MaximumValue is set once in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty AllCountProperty =
            DependencyProperty.Register("AllCount", typeof(int), typeof(BatchUploadProgressDialog), new PropertyMetadata(0));

        public int AllCount
        {
            get { return (int)GetValue(AllCountProperty); }
            set { SetValue(AllCountProperty, value); }
        }

        /// <summary>
        /// Written only when a run ends (and reset to zero at the start), so it stays zero while
        /// the progress steps run.
        /// </summary>
        public static readonly DependencyProperty UploadedCountProperty =
            DependencyProperty.Register("UploadedCount", typeof(int), typeof(BatchUploadProgressDialog), new PropertyMetadata(0));

        public int UploadedCount
        {
            get { return (int)GetValue(UploadedCountProperty); }
            set { SetValue(UploadedCountProperty, value); }
        }

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(int), typeof(BatchUploadProgressDialog), new PropertyMetadata(0));

        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        /// <summary>
        /// Advanced by one for each successful upload through CalculateProgressInfo(int).
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(BatchUploadProgressDialog), new PropertyMetadata(0));

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ProgressInfoProperty =
            DependencyProperty.Register("ProgressInfo", typeof(string), typeof(BatchUploadProgressDialog), new PropertyMetadata());

        public string ProgressInfo
        {
            get { return (string)GetValue(ProgressInfoProperty); }
            set { SetValue(ProgressInfoProperty, value); }
        }

        public static readonly DependencyProperty StatusTemplateProperty =
            DependencyProperty.Register("StatusTemplate", typeof(DataTemplate), typeof(BatchUploadProgressDialog), new PropertyMetadata());

        public DataTemplate StatusTemplate
        {
            get { return (DataTemplate)GetValue(StatusTemplateProperty); }
            set { SetValue(StatusTemplateProperty, value); }
        }

        /// <summary>
        /// Holds the text of the failure that stopped the loop or of a caught exception;
        /// CalculateProgressInfo(int, int) reads it to choose the error view.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(BatchUploadProgressDialog), new PropertyMetadata());

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        private void PreviewSummaryCommand_Executed(object? sender, DoWorkEventArgs e)
        {
            // Passes the current ErrorMessage to CommonData.ErrorMessage with a fixed caption.
            CommonData.ErrorMessage(ErrorMessage, "Uploading errors and wornings");
        }
    }
}
