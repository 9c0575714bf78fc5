/*
 * Runs a batch of adjuster-response commands for a set of OCF documents on a background thread and
 * shows progress and then results in a dialog. Loading the dialog or choosing Retry calls
 * StartBatchProgress, which resets the counters and sends every document as one batch through a
 * Communicator. Per-command receive events post progress updates to the UI thread. When the batch
 * returns, the results are sorted into changed, not-changed and failed counts, an error text and a
 * result template. The shared _inProcess flag blocks closing while work runs and drops late
 * progress updates once results are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Pelterel.HcaiPms.Client.Models;
using BaseCommunications.TCP.AbstractLayer;
using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using Hcai.Models;
using Hcai.Resources;
using UniversalInfrastructure.AbstractLayer;
using UniversalInfrastructure.Communication.UoServerProcess;

namespace Hcai.Dialogs
{
    public partial class BatchAdjusterResponseProgressDialog : AbstractDialog
    {

        public static readonly DependencyProperty ViewErrorsProperty = DependencyProperty.Register(nameof(ViewErrors), typeof(bool), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty EnableRetryProperty = DependencyProperty.Register(nameof(EnableRetry), typeof(bool), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(false));
        
        public static readonly DependencyProperty EnableViewProperty = DependencyProperty.Register(nameof(EnableView), typeof(bool), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(false));
        
        public static readonly DependencyProperty AllCountProperty = DependencyProperty.Register(nameof(AllCount), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public static readonly DependencyProperty ChangedCountProperty = DependencyProperty.Register(nameof(ChangedCount), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public static readonly DependencyProperty NotChangedCountProperty = DependencyProperty.Register(nameof(NotChangedCount), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(nameof(MaximumValue), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register(nameof(ProgressInfo), typeof(string), typeof(BatchAdjusterResponseProgressDialog));

        public static readonly DependencyProperty StatusTemplateProperty = DependencyProperty.Register(nameof(StatusTemplate), typeof(DataTemplate), typeof(BatchAdjusterResponseProgressDialog));

        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(BatchAdjusterResponseProgressDialog));

        public static readonly DependencyProperty BadCountProperty = DependencyProperty.Register(nameof(BadCount), typeof(int), typeof(BatchAdjusterResponseProgressDialog), new PropertyMetadata(0));

        public NamedModelCommand PreviewSummaryCommand { get; } = new NamedModelCommand{Name = "Preview Summary"};

        public NamedModelCommand RetryCommand { get; } = new NamedModelCommand { Name = "Retry" };

        public NamedModelCommand ViewCommand { get; } = new NamedModelCommand { Name = "View updated documents" };

        public NamedModelCommand ViewErrorMessages { get; } = new NamedModelCommand { Name = "View error messages" };

        /// <summary>
        /// Filled after each run with the documents whose status changed, holding their id, type
        /// and new status. It is cleared at the start of every run.
        /// </summary>
        public List<OcfDocInfo> ChangedDocInfos { get; } = new List<OcfDocInfo>();

        /// <summary>
        /// Taken once from the resources so later checks can compare StatusTemplate against it by
        /// reference.
        /// </summary>
        private readonly DataTemplate _defaultStatusTemplate;
        private readonly OcfDocInfo[] _docs;
        private readonly bool _isBulk;

        /// <summary>
        /// Set after a run when any command has no exception message and IsResult is false. This
        /// selects the login error template and blocks Retry.
        /// </summary>
        private bool _isLoginFailed = false;
        /// <summary>
        /// Set when the batch reports a channel error message or a batch-level exception message.
        /// </summary>
        private bool _isChannelError = false;
        /// <summary>
        /// True from the start of a run until the results or the exception are handled on the UI
        /// thread. It cancels closing and gates progress updates.
        /// </summary>
        private bool _inProcess = false;

        /// <summary>
        /// Only loads the XAML. No documents are assigned and no commands are wired.
        /// </summary>
        public BatchAdjusterResponseProgressDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// isBulk changes two outcomes. It hides the View command after a run, and it lets Close
        /// return a true DialogResult when the run was clean.
        /// </summary>
        public BatchAdjusterResponseProgressDialog(OcfDocInfo[] docs, bool isBulk = false)
        {
            InitializeComponent();
            _isBulk = isBulk;
            _docs = docs;

            _defaultStatusTemplate = Resources["ProgressTemplate"] as DataTemplate;
            DiscardCommand.Name = "Close";
            StatusTemplate = _defaultStatusTemplate;
            Title = "Status Adjuster Response Progress...";
            PreviewSummaryCommand.Executed += PreviewSummaryCommand_Executed;
            RetryCommand.Executed += RetryCommandOnExecuted;
            ViewCommand.Executed += ViewCommandOnExecuted;
            // Enlarges the dialog to make room for the error list. StartBatchProgress shrinks it
            // back to 220.
            ViewErrorMessages.Executed += (sender, args) =>
            {
                Height = 400;
                ViewErrors = true;
            };
        }

        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            // The batch starts as soon as the dialog loads, so the caller only supplies the
            // documents.
            StartBatchProgress();
        }

        private void DialogOnClosing(object sender, CancelEventArgs e)
        {
            // While a batch is running the window cannot be closed. Without this, results would be
            // written to a closed dialog.
            e.Cancel = _inProcess;
        }

        private void ViewCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DialogResult = true;
            this.Close();
        }

        private void RetryCommandOnExecuted(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Switches back to the progress view and reruns the same documents, resetting all
            // counts first.
            StatusTemplate = _defaultStatusTemplate;
            Title = "Status Adjuster Response Progress...";
            StartBatchProgress();
        }

        /// <summary>
        /// Progress update for the running batch. Because it returns unless _inProcess is set, a
        /// receive event that arrives after the results are shown cannot overwrite them.
        /// </summary>
        private void CalculateProgressInfo(int value)
        {
            if (!_inProcess) return;
            // The template is compared by reference and restored only when a result template is
            // still showing.
            if (StatusTemplate != _defaultStatusTemplate)
            {
                StatusTemplate = _defaultStatusTemplate;
            }
            Value = value;
            ProgressInfo = $"{Value} of {MaximumValue} being processed...";
        }

        /// <summary>
        /// Shows the final counts and picks the result template. A login failure wins over a
        /// channel error, and both skip the completed view. For example, with 10 commands, 6
        /// changed and 1 failed, the caller passes 6, 3 and 1.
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
            Title = "Status update results";
            // Viewing updated documents is offered only for non-bulk runs that changed at least
            // one status.
            EnableView = !_isBulk && ChangedCount > 0;
        }

        /// <summary>
        /// Must be called on the UI thread because it sets dependency properties directly. Clearing
        /// the flags and counts first lets Retry reuse the dialog.
        /// </summary>
        private void StartBatchProgress()
        {
            _inProcess = true;
            _isLoginFailed = _isChannelError = false;
            ViewErrors = false;
            this.Height = 220;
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
            // Captured by the receive handler. Each received command raises it by one, and the
            // progress bar is set to its value.
            int receiveCounter = 0;

            DoWorkEventHandler dwh = (s, arg) =>
            {
                int cur = receiveCounter++;
                // CommandReceived is raised off the UI thread, so the update is posted through the
                // dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CalculateProgressInfo(receiveCounter);
                }));
            };
            Communicator communicator = new Communicator();
            communicator.CommandReceived += dwh;
            // One command is built per document, carrying its id, OCF type and status plus the
            // machine, user and connection string.
            var commands = _docs.Select(doc => new HcaiAdjusterResponseDocCommand(doc.Id, doc.OcfType, doc.OcfStatus,
                Environment.MachineName, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString)).ToArray();
            // The send blocks until the batch returns, so it runs on a thread-pool thread to keep
            // the dialog responsive.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    var batchCommand = new BatchCommand<HcaiAdjusterResponseDocCommand>(commands, CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString);
                    batchCommand = communicator.SendBatchToUniversalTransport(batchCommand,
                        CommonData.SelectedDbDescription.ServerMachineName,
                        AbstractProcessCommunicator.UniversalTransportHostPort, 120000);
                    // Results are processed synchronously on the UI thread. _inProcess stays true
                    // until this block finishes.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        int failed = 0;
                        var sb = new StringBuilder();
                        // The error text is built only when something went wrong, either at batch
                        // level or in any single command.
                        if (batchCommand.ChannelError != null || !string.IsNullOrEmpty(batchCommand.ExceptionMessage)  ||
                            batchCommand.Commands.Any(c => !c.IsSuccess)
                            || batchCommand.Commands.Any(c => !string.IsNullOrEmpty(c.ExceptionMessage)))
                        {
                            if (!string.IsNullOrEmpty(batchCommand.ChannelError?.Message))
                            {
                                sb.AppendLine("UoServer service might stop. " + batchCommand.ChannelError?.Message);
                                _isChannelError = true;
                            }

                            if (!string.IsNullOrEmpty(batchCommand.ExceptionMessage))
                            {
                                sb.AppendLine(batchCommand.ExceptionMessage);
                                _isChannelError = true;
                            }

                            foreach (var command in batchCommand.Commands)
                            {
                                // Matches each returned command back to its source document by OCF
                                // type and id to name it in the message.
                                var doc = _docs.First(d => d.OcfType == command.OcfType && d.Id == command.OcfId);
                                var prefix = $"{doc.DocName} {doc.PatientName}: AdjusterResponse aborted - ";
                                // An exception message takes precedence. A command without success
                                // and without an exception has its Result bytes read as a
                                // SynchronizeResponceOcf to get the error, falling back to
                                // "Unknown error".
                                if (!string.IsNullOrEmpty(command.ExceptionMessage))
                                {
                                    sb.AppendLine(prefix + command.ExceptionMessage);
                                    ++failed;
                                }
                                else if (!command.IsSuccess)
                                {
                                    ++failed;
                                    var error = (AbstractCommunicator.ObjectFromByteArray(command.Result) as SynchronizeResponceOcf)?.Error?.ToString() ?? "Unknown error";
                                    sb.AppendLine(prefix + error);
                                }
                            }
                        }
                        ErrorMessage = sb.ToString().Trim();
                        _isLoginFailed = batchCommand.Commands.Where(item=>string.IsNullOrEmpty(item.ExceptionMessage) && !item.IsResult).Any();
                        // Retry is offered only for channel or batch-level errors, not for login
                        // failures.
                        EnableRetry = !_isLoginFailed && _isChannelError;
                        // A command counts as changed when it succeeded, has no exception and its
                        // old and new statuses differ. Everything that is neither changed nor
                        // failed is counted as not changed.
                        var cnt = batchCommand.Commands.Count(item => item.IsSuccess && string.IsNullOrEmpty(item.ExceptionMessage) && item.OldStatus != item.NewStatus);
                        CalculateProgressInfo(cnt, batchCommand.Commands.Length - cnt - failed, failed);
                        // Records the changed documents for the View command so the caller can
                        // read ChangedDocInfos after DialogResult is set.
                        foreach (var command in batchCommand.Commands.Where(c => c.IsSuccess && c.OldStatus != c.NewStatus).ToArray())
                        {
                            ChangedDocInfos.Add(new OcfDocInfo
                            {
                                Id = command.OcfId,
                                OcfType = command.OcfType,
                                OcfStatus = command.NewStatus
                            });
                        }
                        _inProcess = false;
                    });
                }
                catch (Exception e)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // If the send itself throws, every command is reported as not changed with
                        // zero failures, and the exception is shown to the user.
                        CalculateProgressInfo(0, commands.Count(),0);
                        _inProcess = false;
                        CommonData.ErrorMessage(e);
                    });
                }
            });
        }

        /// <summary>
        /// In bulk mode, closing a run with no login failure and no error text reports success to
        /// the caller. Otherwise the dialog just closes.
        /// </summary>
        protected override void OnDiscard(object commandParameter)
        {
            if (_isBulk && !_isLoginFailed && string.IsNullOrEmpty(ErrorMessage))
            {
                DialogResult = true;
            }
            Close();
        }

        private void PreviewSummaryCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Shows the collected error text in a message window.
            CommonData.ErrorMessage(ErrorMessage, "Adjuster Response errors and wornings");
        }

        /// <summary>
        /// Bound by the view to show the error list. It is reset to false at the start of each run.
        /// </summary>
        public bool ViewErrors { get => (bool) GetValue(ViewErrorsProperty); set => SetValue(ViewErrorsProperty, value); }

        public bool EnableRetry { get => (bool)GetValue(EnableRetryProperty); set => SetValue(EnableRetryProperty, value); }
        public bool EnableView { get => (bool)GetValue(EnableViewProperty); set => SetValue(EnableViewProperty, value); }
        public int AllCount { get => (int) GetValue(AllCountProperty); set => SetValue(AllCountProperty, value); }

        public int ChangedCount { get => (int) GetValue(ChangedCountProperty); set => SetValue(ChangedCountProperty, value); }

        public int NotChangedCount { get => (int) GetValue(NotChangedCountProperty); set => SetValue(NotChangedCountProperty, value); }

        public int MaximumValue { get => (int) GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }

        public int Value { get => (int) GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public string ProgressInfo { get => (string) GetValue(ProgressInfoProperty); set => SetValue(ProgressInfoProperty, value); }

        public DataTemplate StatusTemplate { get => (DataTemplate) GetValue(StatusTemplateProperty); set => SetValue(StatusTemplateProperty, value); }

        public string ErrorMessage { get => (string) GetValue(ErrorMessageProperty); set => SetValue(ErrorMessageProperty, value); }

        public int BadCount { get => (int) GetValue(BadCountProperty); set => SetValue(BadCountProperty, value); }
    }
}
