/*
 * Sends one overwrite-reply command per given document to a remote transport as a single batch on
 * a worker thread, then shows the outcome in this WPF dialog. Loading the dialog calls
 * StartBatchProgress, which resets the bound state, builds the commands and queues the work. While
 * the batch runs, each received reply raises a counter that is marshalled to the UI thread as
 * progress text. When the batch returns, its results are evaluated on the UI thread into counts,
 * error text and one of several resource templates. The shared _inProcess flag blocks closing and
 * silences late progress updates, and Retry reruns the same documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using Hcai.Models;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UoServerProcess;

namespace Hcai.Dialogs
{
    /// <summary>
    /// Interaction logic for BatchOverwriteReplyProgressDialog.xaml
    /// </summary>
    public partial class BatchOverwriteReplyProgressDialog : AbstractDialog
    {
        /// <summary>
        /// Dependency properties back the values the XAML binds to; each starts at false, 0 or
        /// null.
        /// </summary>
        public static readonly DependencyProperty ViewErrorsProperty = DependencyProperty.Register("ViewErrors", typeof(bool), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(bool)));
        public static readonly DependencyProperty EnableRetryProperty = DependencyProperty.Register("EnableRetry", typeof(bool), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(bool)));
        public static readonly DependencyProperty EnableViewProperty = DependencyProperty.Register("EnableView", typeof(bool), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(bool)));
        public static readonly DependencyProperty AllCountProperty = DependencyProperty.Register("AllCount", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty ChangedCountProperty = DependencyProperty.Register("ChangedCount", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty NotChangedCountProperty = DependencyProperty.Register("NotChangedCount", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));
        public static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register("ProgressInfo", typeof(string), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(string)));
        /// <summary>
        /// Holds whichever resource template the status area shows: "ProgressTemplate" while
        /// running, then "CompletedTemplate", "LoginErrorTemplate" or "ConnectErrorTemplate".
        /// </summary>
        public static readonly DependencyProperty StatusTemplateProperty = DependencyProperty.Register("StatusTemplate", typeof(DataTemplate), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(DataTemplate)));
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty BadCountProperty = DependencyProperty.Register("BadCount", typeof(int), typeof(BatchOverwriteReplyProgressDialog), new PropertyMetadata(default(int)));

        /// <summary>
        /// Taken from the resources in the document constructor and used to return to the progress
        /// view on retry and when progress arrives. The parameterless constructor leaves this and
        /// _docs unset.
        /// </summary>
        private readonly DataTemplate _defaultStatusTemplate;
        private readonly OcfDocInfo[] _docs;
        private readonly bool _isBulk;
        /// <summary>
        /// Both error flags are set from the batch result; they choose the error template, decide
        /// whether Retry is enabled and block the bulk DialogResult in OnDiscard.
        /// </summary>
        private bool _isLoginFailed;
        private bool _isChannelError;
        /// <summary>
        /// True from the start of StartBatchProgress until its UI-thread completion step; while
        /// true the window refuses to close.
        /// </summary>
        private bool _inProcess;

        public NamedModelCommand PreviewSummaryCommand { get; } = new NamedModelCommand() { Name = "Preview Summary" };
        public NamedModelCommand RetryCommand { get; } = new NamedModelCommand() { Name = "Retry" };
        public NamedModelCommand ViewCommand { get; } = new NamedModelCommand() { Name = "View updated documents" };
        public NamedModelCommand ViewErrorMessages { get; } = new NamedModelCommand() { Name = "View error messages" };
        /// <summary>
        /// Id and type of each command reported successful in the latest run; cleared at every
        /// start so a retry does not keep old entries.
        /// </summary>
        public List<OcfDocInfo> ChangedDocInfos { get; } = new List<OcfDocInfo>();

        public bool ViewErrors
        {
            get { return (bool)GetValue(ViewErrorsProperty); }
            set { SetValue(ViewErrorsProperty, value); }
        }

        public bool EnableRetry
        {
            get { return (bool)GetValue(EnableRetryProperty); }
            set { SetValue(EnableRetryProperty, value); }
        }

        public bool EnableView
        {
            get { return (bool)GetValue(EnableViewProperty); }
            set { SetValue(EnableViewProperty, value); }
        }

        public int AllCount
        {
            get { return (int)GetValue(AllCountProperty); }
            set { SetValue(AllCountProperty, value); }
        }

        public int ChangedCount
        {
            get { return (int)GetValue(ChangedCountProperty); }
            set { SetValue(ChangedCountProperty, value); }
        }

        public int NotChangedCount
        {
            get { return (int)GetValue(NotChangedCountProperty); }
            set { SetValue(NotChangedCountProperty, value); }
        }

        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ProgressInfo
        {
            get { return (string)GetValue(ProgressInfoProperty); }
            set { SetValue(ProgressInfoProperty, value); }
        }

        public DataTemplate StatusTemplate
        {
            get { return (DataTemplate)GetValue(StatusTemplateProperty); }
            set { SetValue(StatusTemplateProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public int BadCount
        {
            get { return (int)GetValue(BadCountProperty); }
            set { SetValue(BadCountProperty, value); }
        }

        public BatchOverwriteReplyProgressDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires the command handlers once; each run reuses the same _docs array, and isBulk
        /// defaults to false.
        /// </summary>
        public BatchOverwriteReplyProgressDialog(OcfDocInfo[] docs, bool isBulk = false)
        {
            InitializeComponent();
            _isBulk = isBulk;
            _docs = docs;
            _defaultStatusTemplate = Resources["ProgressTemplate"] as DataTemplate;
            DiscardCommand.Name = "Close";
            StatusTemplate = _defaultStatusTemplate;
            Title = "Overwrite Reply Progress...";
            PreviewSummaryCommand.Executed += PreviewSummaryCommand_Executed;
            RetryCommand.Executed += RetryCommandOnExecuted;
            ViewCommand.Executed += ViewCommandOnExecuted;
            // Expands the window to 400 to show the error list; StartBatchProgress shrinks it back
            // to 220 and hides the list.
            ViewErrorMessages.Executed += (sender, args) =>
            {
                Height = 400;
                ViewErrors = true;
            };
        }

        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            StartBatchProgress();
        }
        /// <summary>
        /// Cancelling the close while a batch runs keeps the worker from updating a closed window.
        /// </summary>
        private void DialogOnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = _inProcess;
        }

        /// <summary>
        /// Reachable only when EnableView is set, that is outside bulk mode with at least one
        /// changed document; the caller sees DialogResult true.
        /// </summary>
        private void ViewCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Enabled only after a channel or batch error without a login failure; restores the
        /// progress view before rerunning all documents.
        /// </summary>
        private void RetryCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            StatusTemplate = _defaultStatusTemplate;
            Title = "Overwrite Reply Progress...";
            StartBatchProgress();
        }

        /// <summary>
        /// Progress overload: returns early once the run has finished, because BeginInvoke
        /// callbacks may still be queued behind the completion step. With value 3 and MaximumValue
        /// 10 the text is "3 of 10 being processed...".
        /// </summary>
        private void CalculateProgressInfo(int value)
        {
            if (!_inProcess) return;
            if (StatusTemplate != _defaultStatusTemplate) StatusTemplate = _defaultStatusTemplate;
            Value = value;
            ProgressInfo = string.Format("{0} of {1} being processed...", Value, MaximumValue);
        }

        /// <summary>
        /// Final overload: stores the counts, clears the progress text and picks the template. A
        /// login failure takes precedence over a channel error, and only the completed path can
        /// enable View.
        /// </summary>
        private void CalculateProgressInfo(int changed, int notChanged, int failed)
        {
            ChangedCount = changed;
            NotChangedCount = notChanged;
            BadCount = failed;
            ProgressInfo = string.Empty;
            if (_isLoginFailed)
            {
                StatusTemplate = Resources["LoginErrorTemplate"] as DataTemplate;
                Title = "Connection error";
                return;
            }
            if (_isChannelError)
            {
                StatusTemplate = Resources["ConnectErrorTemplate"] as DataTemplate;
                Title = "Connection error";
                return;
            }
            StatusTemplate = Resources["CompletedTemplate"] as DataTemplate;
            Title = "Overwrite Reply results";
            // For example, a non-bulk run with 2 changed documents enables View; the same run in
            // bulk mode does not.
            EnableView = !_isBulk && ChangedCount > 0;
        }

        private void StartBatchProgress()
        {
            // Set before anything else so the window cannot be closed during the reset and the
            // run.
            _inProcess = true;
            _isLoginFailed = _isChannelError = false;
            ViewErrors = false;
            Height = 220;
            // The total and the progress maximum both equal the number of documents.
            AllCount = MaximumValue = _docs.Length;
            ChangedCount = NotChangedCount = BadCount = 0;
            EnableRetry = false;
            EnableView = false;
            ChangedDocInfos.Clear();
            CalculateProgressInfo(0);
            ErrorMessage = string.Empty;
            // Captured by the handler and incremented on the communicator's thread; the dispatched
            // lambda reads it when it runs, so it may show a higher count than when it was queued.
            var receiveCounter = 0;
            DoWorkEventHandler handler = (s, arg) =>
            {
                receiveCounter++;
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    CalculateProgressInfo(receiveCounter);
                }), new object[] { });
            };
            var communicator = new Communicator();
            communicator.CommandReceived += handler;
            // Each command carries the document id and type, machine name, user name and
            // connection string.
            var commands = _docs
                .Select(doc => new HcaiOverwriteReplyDocCommand(doc.Id, doc.OcfType, Environment.MachineName, Hcai.Resources.CommonData.User.UserName, Hcai.Resources.CommonData.SelectedDbDescription.SqlConnectionString, AbstractProcessCommand.Actions.HcaiOverwriteReply)).ToArray();
            // The blocking send runs on the thread pool so the window stays responsive; it returns
            // the batch with per-command results.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    var batchCommand = new BatchCommand<HcaiOverwriteReplyDocCommand>(commands, Hcai.Resources.CommonData.User.UserName, Hcai.Resources.CommonData.SelectedDbDescription.SqlConnectionString, AbstractProcessCommand.Actions.HcaiOverwriteReply);
                    batchCommand = communicator.SendBatchToUniversalTransport(batchCommand, Hcai.Resources.CommonData.SelectedDbDescription.ServerMachineName, AbstractProcessCommunicator.UniversalTransportHostPort);
                    // Results are evaluated on the UI thread because dependency properties can
                    // only be set there.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var results = batchCommand.Commands;
                        var badCount = 0;
                        var sb = new StringBuilder();
                        // Error text is built only when the batch or any command reports a
                        // failure.
                        if (batchCommand.ChannelError != null || !string.IsNullOrEmpty(batchCommand.ExceptionMessage) || results.Any(c => !c.IsSuccess) || results.Any(c => !string.IsNullOrEmpty(c.ExceptionMessage)))
                        {
                            if (!string.IsNullOrEmpty(batchCommand.ChannelError?.Message))
                            {
                                // Both a channel error and a batch-level exception mark the run as
                                // a channel error, which selects the connection-error template and
                                // enables Retry.
                                sb.AppendLine("UoServer service might stop. " + batchCommand.ChannelError?.Message);
                                _isChannelError = true;
                            }
                            if (!string.IsNullOrEmpty(batchCommand.ExceptionMessage))
                            {
                                sb.AppendLine(batchCommand.ExceptionMessage);
                                _isChannelError = true;
                            }
                            foreach (var command in results)
                            {
                                // Each result is matched back to its source document by type and
                                // id to prefix the message with the document and patient names.
                                var doc = _docs.First(d => d.OcfType == command.OcfType && d.Id == command.OcfId);
                                var prefix = doc.DocName + " " + doc.PatientName + ": Synchronize aborted - ";
                                // An exception message is preferred over the failure flag, so a
                                // command counts as bad at most once.
                                if (!string.IsNullOrEmpty(command.ExceptionMessage))
                                {
                                    sb.AppendLine(prefix + command.ExceptionMessage);
                                    badCount++;
                                }
                                else if (!command.IsSuccess)
                                {
                                    badCount++;
                                    // Without an exception message, the result bytes are
                                    // deserialized as a synchronize response and its Error is
                                    // shown, or "Unknown error" if that yields nothing.
                                    var message = (AbstractCommunicator.ObjectFromByteArray(command.Result) as Pelterel.HcaiPms.Client.Models.SynchronizeResponceOcf)?.Error?.ToString() ?? "Unknown error";
                                    sb.AppendLine(prefix + message);
                                }
                            }
                        }
                        ErrorMessage = sb.ToString().Trim();
                        _isLoginFailed = results.Where(HcaiOverwriteReplyDocCommand.IsLoginException).Any();
                        EnableRetry = !_isLoginFailed && _isChannelError;
                        // Changed counts successes without an exception message, and not-changed
                        // is the remainder. With 10 results, 6 clean successes and 3 bad,
                        // not-changed is 1.
                        var changed = results.Count(item => item.IsSuccess && string.IsNullOrEmpty(item.ExceptionMessage));
                        CalculateProgressInfo(changed, results.Length - changed - badCount, badCount);
                        // This list checks IsSuccess alone, unlike the changed count above.
                        foreach (var item in
                            results
                                .Where(c => c.IsSuccess)
                                .ToArray())
                        {
                            ChangedDocInfos.Add(new OcfDocInfo() { Id = item.OcfId, OcfType = item.OcfType });
                        }
                        // Cleared last, once counts and templates are final, so closing is allowed
                        // again and queued progress callbacks do nothing.
                        _inProcess = false;
                    });
                }
                catch (Exception e)
                {
                    // On an exception, every command is reported as not changed with zero changed
                    // and zero failed; the error flags stay false from the reset, so the completed
                    // template is shown with View disabled.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CalculateProgressInfo(0, commands.Count(), 0);
                        _inProcess = false;
                    });
                    Hcai.Resources.CommonData.ErrorMessage(e);
                }
            });
        }

        /// <summary>
        /// Close button: in bulk mode a run without login or channel errors returns DialogResult
        /// true; otherwise the dialog closes without setting it.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            if (_isBulk && !_isLoginFailed && !_isChannelError) DialogResult = true;
            Close();
        }

        /// <summary>
        /// Shows the collected error text, including the per-document lines, in a message window.
        /// </summary>
        private void PreviewSummaryCommand_Executed(object sender, DoWorkEventArgs e)
        {
            Hcai.Resources.CommonData.ErrorMessage(ErrorMessage, "Overwrite Reply errors and wornings");
        }
    }
}
