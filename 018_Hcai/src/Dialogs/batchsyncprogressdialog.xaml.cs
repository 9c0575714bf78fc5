/*
 * Runs a status sync for a set of documents and shows its progress and results in a dialog.
 * StartBatchProgress builds one HcaiSyncDocCommand per document and sends them as one batch from a
 * thread-pool thread. As each command-received event arrives, a progress counter is posted to the
 * UI thread. When the batch returns, the results are tallied on the dispatcher into changed, not
 * changed and failed counts, and an error text is built. Login and channel error flags are set and
 * pick the status template, the Retry button and the discard result. _inProcess blocks closing
 * until the run finishes, and Retry starts a fresh run over the same documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Pelterel.HcaiPms.Client.Models;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using Hcai.Models;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UoServerProcess;
using Hcai.Resources;

namespace Hcai.Dialogs
{
    /// <summary>
    /// Interaction logic for batchsyncprogressdialog.xaml
    /// </summary>
    public partial class BatchSyncProgressDialog : AbstractDialog
    {
        #region Fields

        /// <summary>
        /// The "ProgressTemplate" resource, captured once. CalculateProgressInfo(int) and Retry
        /// switch back to it, and the check at the start of CalculateProgressInfo(int) compares by
        /// reference.
        /// </summary>
        private readonly DataTemplate _defaultStatusTemplate;

        /// <summary>
        /// Documents to sync; only the parameterized constructor sets it. Each run sends one
        /// command per element, and results are matched back to an element by OcfType and Id.
        /// </summary>
        private readonly OcfDocInfo[] _docs;
        /// <summary>
        /// When true, discarding reports success unless a login or channel error occurred, and the
        /// View button stays disabled after completion.
        /// </summary>
        private readonly bool _isBulk;

        /// <summary>
        /// Can't login to server
        /// </summary>
        private bool _isLoginFailed;
        /// <summary>
        /// Communication with the service broke or the service reported an error
        /// </summary>
        private bool _isChannelError;

        /// <summary>
        /// True from the start of a run until the dispatcher-side completion or the catch handler
        /// clears it; DialogOnClosing cancels any close while it is set.
        /// </summary>
        private bool _inProcess;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Set by the ViewErrorMessages command, which also grows the dialog to 400 high; cleared
        /// at the start of each run.
        /// </summary>
        public static readonly DependencyProperty ViewErrorsProperty = DependencyProperty.Register("ViewErrors", typeof(bool), typeof(BatchSyncProgressDialog), new PropertyMetadata(false));

        public bool ViewErrors
        {
            get { return (bool)GetValue(ViewErrorsProperty); }
            set { SetValue(ViewErrorsProperty, value); }
        }

        /// <summary>
        /// Set after completion only when a channel error occurred without a login failure.
        /// </summary>
        public static readonly DependencyProperty EnableRetryProperty = DependencyProperty.Register("EnableRetry", typeof(bool), typeof(BatchSyncProgressDialog), new PropertyMetadata(false));

        public bool EnableRetry
        {
            get { return (bool)GetValue(EnableRetryProperty); }
            set { SetValue(EnableRetryProperty, value); }
        }

        public static readonly DependencyProperty EnableViewProperty = DependencyProperty.Register("EnableView", typeof(bool), typeof(BatchSyncProgressDialog), new PropertyMetadata(false));

        /// <summary>
        /// Allow viewing the updated docs
        /// </summary>
        public bool EnableView
        {
            get { return (bool)GetValue(EnableViewProperty); }
            set { SetValue(EnableViewProperty, value); }
        }

        /// <summary>
        /// Set to the document count at the start of each run, the same as MaximumValue.
        /// </summary>
        public static readonly DependencyProperty AllCountProperty = DependencyProperty.Register("AllCount", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// All selected docs
        /// </summary>
        public int AllCount
        {
            get { return (int)GetValue(AllCountProperty); }
            set { SetValue(AllCountProperty, value); }
        }

        public static readonly DependencyProperty ChangedCountProperty = DependencyProperty.Register("ChangedCount", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// Sucessfully changed
        /// </summary>
        public int ChangedCount
        {
            get { return (int)GetValue(ChangedCountProperty); }
            set { SetValue(ChangedCountProperty, value); }
        }

        public static readonly DependencyProperty NotChangedCountProperty = DependencyProperty.Register("NotChangedCount", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// Not changed
        /// </summary>
        public int NotChangedCount
        {
            get { return (int)GetValue(NotChangedCountProperty); }
            set { SetValue(NotChangedCountProperty, value); }
        }

        /// <summary>
        /// Denominator shown in ProgressInfo; equals the document count.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        /// <summary>
        /// Number of command-received events handled so far in the current run.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Reads like "3 of 10 being processed..." while running; emptied once results are shown.
        /// </summary>
        public static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register("ProgressInfo", typeof(string), typeof(BatchSyncProgressDialog));

        public string ProgressInfo
        {
            get { return (string)GetValue(ProgressInfoProperty); }
            set { SetValue(ProgressInfoProperty, value); }
        }

        /// <summary>
        /// Switched among the progress, login error, connect error and completed templates held in
        /// the dialog resources.
        /// </summary>
        public static readonly DependencyProperty StatusTemplateProperty = DependencyProperty.Register("StatusTemplate", typeof(DataTemplate), typeof(BatchSyncProgressDialog));

        public DataTemplate StatusTemplate
        {
            get { return (DataTemplate)GetValue(StatusTemplateProperty); }
            set { SetValue(StatusTemplateProperty, value); }
        }

        /// <summary>
        /// Per-document and batch-level error lines joined by newlines and trimmed; empty when
        /// nothing failed.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(BatchSyncProgressDialog));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public static readonly DependencyProperty BadCountProperty = DependencyProperty.Register("BadCount", typeof(int), typeof(BatchSyncProgressDialog), new PropertyMetadata(0));

        /// <summary>
        /// Failed docs count
        /// </summary>
        public int BadCount
        {
            get { return (int)GetValue(BadCountProperty); }
            set { SetValue(BadCountProperty, value); }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Shows ErrorMessage in a message box through CommonData.ErrorMessage.
        /// </summary>
        public NamedModelCommand PreviewSummaryCommand { get; } = new NamedModelCommand { Name = "Preview Summary" };

        public NamedModelCommand RetryCommand { get; } = new NamedModelCommand { Name = "Retry" };

        public NamedModelCommand ViewCommand { get; } = new NamedModelCommand { Name = "View updated documents" };

        public NamedModelCommand ViewErrorMessages { get; } = new NamedModelCommand { Name = "View error messages" };

        /// <summary>
        /// Cleared at each run start, then filled with the id, type and new status of every command
        /// reported as successful and changed, for the caller to read after View closes the dialog.
        /// </summary>
        public List<OcfDocInfo> ChangedDocInfos { get; } = new List<OcfDocInfo>();
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves _docs null and _isBulk false; only the other constructor prepares a run.
        /// </summary>
        public BatchSyncProgressDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Launch progress dialog
        /// </summary>
        /// <param name="docs">documents list</param>
        /// <param name="isBulk">If true, closing reports success when no login or connection error occurred</param>
        public BatchSyncProgressDialog(OcfDocInfo[] docs, bool isBulk = false)
        {
            InitializeComponent();

            _isBulk = isBulk;
            _docs = docs;

            // Read with "as", so a missing or mistyped resource gives null rather than an
            // exception.
            _defaultStatusTemplate = Resources["ProgressTemplate"] as DataTemplate;

            // Default dialog button caption
            DiscardCommand.Name = "Close";

            // Template
            StatusTemplate = _defaultStatusTemplate;
            Title = "Status Sync Progress...";

            // Events
            PreviewSummaryCommand.Executed += PreviewSummaryCommand_Executed;
            RetryCommand.Executed += RetryCommandOnExecuted;
            ViewCommand.Executed += ViewCommandOnExecuted;
            // Expands the dialog so the error list fits, then shows it; StartBatchProgress shrinks
            // it back to 220.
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
        /// Cancels the window close while a batch is running.
        /// </summary>
        private void DialogOnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = _inProcess;
        }
        /// <summary>
        /// Closing with DialogResult true tells the caller to open the documents in
        /// ChangedDocInfos.
        /// </summary>
        private void ViewCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Restores the progress look first. StartBatchProgress then resets all counters and flags
        /// and sends the whole document set again, not only the failed ones.
        /// </summary>
        private void RetryCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            StatusTemplate = _defaultStatusTemplate;
            Title = "Status Sync Progress...";
            StartBatchProgress();
        }
        #endregion

        #region Private
        /// <summary>
        /// Used for progress updates during a run; restores the progress template if a result
        /// template is showing.
        /// </summary>
        private void CalculateProgressInfo(int value)
        {
            if (StatusTemplate != _defaultStatusTemplate)
                StatusTemplate = _defaultStatusTemplate;

            Value = value;
            ProgressInfo = $"{Value} of {MaximumValue} being processed...";
        }
        /// <summary>
        /// Final result display. The login failure is checked before the channel error, so the
        /// login template wins when both are set. EnableView is only raised in the completed
        /// branch, and only for non-bulk runs that changed at least one document.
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
            }
            else if (_isChannelError)
            {
                StatusTemplate = Resources["ConnectErrorTemplate"] as DataTemplate;
                Title = "Connection error";
            }
            else
            {
                StatusTemplate = Resources["CompletedTemplate"] as DataTemplate;
                Title = "Status update results";
                EnableView = !_isBulk && ChangedCount > 0;
            }
        }
        #endregion

    

        #region Public
        /// <summary>
        /// Starts one run. It must be called on the UI thread, because it sets dependency
        /// properties before queuing the work.
        /// </summary>
        private void StartBatchProgress()
        {
            _inProcess = true;
            // Clears the previous run's error state, so the template choice and the discard result
            // reflect only this run.
            _isLoginFailed = _isChannelError = false;
            ViewErrors = false;
            // Collapses the error view opened by ViewErrorMessages.
            Height = 220;

            // Init progress info
            AllCount = _docs.Length;
            MaximumValue = _docs.Length;
            ChangedCount = 0;
            NotChangedCount = 0;
            BadCount = 0;
            EnableRetry = false;
            EnableView = false;
            ChangedDocInfos.Clear();

            CalculateProgressInfo(0);
            ErrorMessage = string.Empty;

            // Captured by the handler below and incremented only inside the dispatched lambda, so
            // every change happens on the UI thread. The post-increment passes the old value:
            // after three events the text reads "2 of N".
            var receiveCounter = 0;

            DoWorkEventHandler onCommandAction = (s, arg) =>
            {
                // Dependency properties can only be set on their dispatcher thread. BeginInvoke
                // queues the update without blocking the thread that raised the event.
                Dispatcher.BeginInvoke((Action)(() => CalculateProgressInfo(receiveCounter++)));
            };

            // Communicate with UoServer
            var communicator = new Communicator();
            // Subscribed before the send, so progress events raised during the send are counted.
            communicator.CommandReceived += onCommandAction;

            // Built before queuing, one per document, carrying its id, type and current status
            // together with the machine name, user name and database connection string.
            HcaiSyncDocCommand[] syncCommands = _docs.Select(doc => new HcaiSyncDocCommand(doc.Id, doc.OcfType, doc.OcfStatus, 
                Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString)).ToArray();
            // The send blocks for up to the timeout, so it runs off the UI thread to keep the
            // dialog responsive.
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    var batchCommand = new BatchCommand<HcaiSyncDocCommand>(syncCommands, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString);
                    // Returns the batch with per-command results filled in. The last argument is
                    // the timeout in milliseconds: 120 * 1000 = 120 seconds.
                    batchCommand = communicator.SendBatchToUniversalTransport(batchCommand, CommonData.SelectedDbDescription.ServerMachineName, AbstractProcessCommunicator.UniversalTransportHostPort, 120 * 1000); // 120 seconds

                    // Reads the results and updates the dialog, so the worker hands it to the
                    // dispatcher rather than running it directly.
                    Action processCompletedBatchCommand = () =>
                    {
                        // Check for Channel error and problems
                        var commands = batchCommand.Commands;
                        var failed = 0;
                        var badMessages = new StringBuilder();

                        // Messages are gathered only when some error sign is present; otherwise
                        // failed stays 0 and ErrorMessage ends up empty.
                        if (batchCommand.ChannelError != null 
                            || !string.IsNullOrEmpty(batchCommand.ExceptionMessage) 
                            || commands.Any(c => !c.IsSuccess)
                            || commands.Any(c => !string.IsNullOrEmpty(c.ExceptionMessage)))
                        {
                            // The communication with the UoServer service is broken
                            if (!string.IsNullOrEmpty(batchCommand.ChannelError?.Message))
                            {
                                // A channel error message marks the run as a channel error, which
                                // later enables Retry unless login also failed.
                                badMessages.AppendLine($"UoServer service might stop. {batchCommand.ChannelError?.Message}");
                                _isChannelError = true;
                            }

                            // Service made non-recoverable error
                            if (!string.IsNullOrEmpty(batchCommand.ExceptionMessage))
                            {
                                // A batch-level exception message is also treated as a channel
                                // error.
                                badMessages.AppendLine(batchCommand.ExceptionMessage);
                                _isChannelError = true;
                            }

                            // Check all commands for error messages.
                            foreach (var command in commands)
                            {
                                // Pairs the command with its source document by type and id, to
                                // prefix each message with the document and patient names.
                                var doc = _docs.First(d => d.OcfType == command.OcfType && d.Id == command.OcfId);
                                var prefix = doc.DocName + " " + doc.PatientName + ": Synchronize aborted - ";

                                // Internal error
                                if (!string.IsNullOrEmpty(command.ExceptionMessage))
                                {
                                    // An exception message takes precedence; continue keeps the
                                    // same command from being counted twice when it also reports
                                    // IsSuccess false.
                                    badMessages.AppendLine(prefix + command.ExceptionMessage);
                                    ++failed;
                                    continue;
                                }

                                // Command failed
                                if (!command.IsSuccess)
                                {
                                    ++failed;
                                    // The failure reason is read from the deserialized
                                    // SynchronizeResponceOcf in Result; "Unknown error" is used
                                    // when the result is not that type or carries no error.
                                    var message = (AbstractCommunicator.ObjectFromByteArray(command.Result) as SynchronizeResponceOcf)?.Error?.ToString() ?? "Unknown error";
                                    badMessages.AppendLine(prefix + message);
                                }
                            }
                        }

                        ErrorMessage = badMessages.ToString().Trim();
                        // Must run before CalculateProgressInfo, which reads it to choose the
                        // template. It is true when any non-fault command has no result, a result
                        // that is not a SynchronizeResponceOcf, or the error "Missing session".
                        _isLoginFailed = commands.Where(c => !c.IsFault).Any(c => c.Result == null || AbstractCommunicator.ObjectFromByteArray(c.Result) as SynchronizeResponceOcf == null
                                         || (AbstractCommunicator.ObjectFromByteArray(c.Result) as SynchronizeResponceOcf)?.Error?.ToString() == "Missing session");

                        // Gues if recover is needed
                        EnableRetry = !_isLoginFailed && _isChannelError;

                        // Changed counts only clean successes. Not changed is the remainder: with
                        // 10 commands, 6 changed and 1 failed, 10 - 6 - 1 = 3 not changed.
                        var changed = commands.Count(item => item.IsSuccess && string.IsNullOrEmpty(item.ExceptionMessage) && item.IsChanged);
                        CalculateProgressInfo(changed, commands.Length - changed - failed, failed);

                        // This filter checks IsSuccess and IsChanged but not ExceptionMessage, so
                        // it can differ from the changed count above.
                        var changedCommands = commands.Where(c => c.IsSuccess && c.IsChanged).ToList();
                        foreach (var c in changedCommands)
                            ChangedDocInfos.Add(new OcfDocInfo { Id = c.OcfId, OcfType = c.OcfType, OcfStatus = c.NewStatus });

                        // Idle
                        _inProcess = false;
                    };
                    // Invoke waits until the results are applied, so the worker thread ends only
                    // after the dialog is updated.
                    Application.Current.Dispatcher.Invoke(processCompletedBatchCommand, DispatcherPriority.Normal);
                }
                catch (Exception e)
                {
                    // Any exception from the send or from processing reports every command as not
                    // changed with no failures. The error flags remain false, so the completed
                    // template is shown.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CalculateProgressInfo(0, syncCommands.Count(), 0);
                        _inProcess = false;
                    }, DispatcherPriority.Normal);
                    // Called on the worker thread after the dispatcher update has finished.
                    CommonData.ErrorMessage(e);
                }
            });
        }

        /// <summary>
        /// In bulk mode, a run without login or channel errors closes with DialogResult true;
        /// otherwise the dialog just closes.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            if (_isBulk && !_isLoginFailed && !_isChannelError)
                DialogResult = true;
            Close();
        }
        private void PreviewSummaryCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Shows the collected error text, which is empty when nothing failed.
            CommonData.ErrorMessage(ErrorMessage, "Status Sync errors and wornings");
        }
        #endregion
    }
}
