/*
 * Submits a batch of OCF documents to a remote service and shows its progress and outcome in a
 * dialog. On load or retry, StartBatchProgress resets the bound state, builds one submit command
 * per document and sends them all as one batch from a thread-pool thread. Each received-command
 * event posts a progress update to the UI thread. When the batch returns, the UI thread sorts the
 * results into channel, login or per-document failures, fills FailedOcfDocs and ErrorMessage, and
 * picks the status template. The _inProcess flag is set for the whole run; it blocks closing and
 * keeps late progress posts from replacing the result view.
 */
using System.Windows.Markup;
using CustomElements.Commands;
using Hcai.Models;
using UniversalInfrastructure.Communication.UoServerProcess;

namespace Hcai.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Hcai.Resources;
    using System.Text;
    using System.Threading;
    using System.Data.SqlClient;

    using Client.Base.Dialogs.AbstractLayer;

    /// <summary>
    /// Interaction logic for BatchSubmitProgressDialog.xaml
    /// </summary>
    public partial class BatchSubmitProgressDialog : AbstractDialog
    {
        /// <summary>
        /// Bindable state for the dialog's XAML: counts, progress values, button enablement, the
        /// current status template and the combined error text. StartBatchProgress resets all of
        /// them at the start of each run.
        /// </summary>
        public static readonly DependencyProperty IsRejectedSABSProperty = DependencyProperty.Register("IsRejectedSABS", typeof(bool), typeof(BatchSubmitProgressDialog), new PropertyMetadata(false));

        public static readonly DependencyProperty EnableRetryProperty = DependencyProperty.Register("EnableRetry",
           typeof(bool), typeof(BatchSubmitProgressDialog),
           new PropertyMetadata(false));

        public static readonly DependencyProperty EnableViewProperty = DependencyProperty.Register("EnableView",
           typeof(bool), typeof(BatchSubmitProgressDialog),
           new PropertyMetadata(false));

        public static readonly DependencyProperty AllCountProperty = DependencyProperty.Register("AllCount",
          typeof(int), typeof(BatchSubmitProgressDialog),
          new PropertyMetadata(default(int)));

        public static readonly DependencyProperty SuccCountProperty = DependencyProperty.Register("SuccCount",
          typeof(int), typeof(BatchSubmitProgressDialog),
          new PropertyMetadata(default(int)));

        public static readonly DependencyProperty BadCountProperty = DependencyProperty.Register("BadCount",
          typeof(int), typeof(BatchSubmitProgressDialog),
          new PropertyMetadata(default(int)));

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue",
           typeof(int), typeof(BatchSubmitProgressDialog),
           new PropertyMetadata(default(int)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(int), typeof(BatchSubmitProgressDialog),
            new PropertyMetadata(default(int)));

        public static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register("ProgressInfo",
            typeof(string), typeof(BatchSubmitProgressDialog));

        public static readonly DependencyProperty StatusTemplateProperty = DependencyProperty.Register("StatusTemplate",
            typeof(DataTemplate), typeof(BatchSubmitProgressDialog));

        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage",
        typeof(string), typeof(BatchSubmitProgressDialog));

        /// <summary>
        /// Cached "ProgressTemplate" resource, compared by reference in CalculateProgressInfo(int)
        /// and restored on retry.
        /// </summary>
        private readonly DataTemplate _defaultStatusTemplate;
        private readonly OcfDocInfo[] _docs;
        /// <summary>
        /// Outcome flags of the last run, cleared in StartBatchProgress and read by
        /// CalculateProgressInfo(int, int) to choose the error template.
        /// </summary>
        private bool _isLoginFailed;
        private bool _isChannelError;
        /// <summary>
        /// True from the start of a run until its result or exception has been applied on the UI
        /// thread.
        /// </summary>
        private bool _inProcess;

        public BatchSubmitProgressDialog()
        {
            // Only loads the XAML; no documents, cached template or command handlers are set up
            // here.
            InitializeComponent();
        }

        public BatchSubmitProgressDialog(OcfDocInfo[] docs)
        {
            InitializeComponent();
            _docs = docs;
            // Caching the resource before assigning it lets later code tell whether a result
            // template is showing.
            _defaultStatusTemplate = Resources["ProgressTemplate"] as DataTemplate;
            DiscardCommand.Name = "Close";
            StatusTemplate = _defaultStatusTemplate;
            Title = "Submission Progress...";
            PreviewSummaryCommand.Executed += new System.ComponentModel.DoWorkEventHandler(PreviewSummaryCommnd_Executed);
            RetryCommand.Executed += new System.ComponentModel.DoWorkEventHandler(RetryCommandOnExecuted);
            ViewCommand.Executed += new System.ComponentModel.DoWorkEventHandler(ViewCommandOnExecuted);
        }

        public bool IsRejectedSABS
        {
            get { return (bool)GetValue(IsRejectedSABSProperty); }
            set { SetValue(IsRejectedSABSProperty, value); }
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

        public int SuccCount
        {
            get { return (int)GetValue(SuccCountProperty); }
            set { SetValue(SuccCountProperty, value); }
        }

        public int BadCount
        {
            get { return (int)GetValue(BadCountProperty); }
            set { SetValue(BadCountProperty, value); }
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

        public NamedModelCommand PreviewSummaryCommand { get; } =
            new NamedModelCommand { Name = "Preview Summary" };

        public NamedModelCommand RetryCommand { get; } =
            new NamedModelCommand { Name = "Retry" };

        public NamedModelCommand ViewCommand { get; } =
            new NamedModelCommand { Name = "View submission failed documents" };

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Rebuilt on each run from the failed commands; it is still filled after View closes the
        /// dialog with DialogResult true.
        /// </summary>
        public readonly List<OcfDocFailedOnSubmit> FailedOcfDocs = new List<OcfDocFailedOnSubmit>();

        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            // Starts the first submission as soon as the dialog is loaded, with no user action.
            StartBatchProgress();
        }

        private void DialogOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Keeps the dialog open while a batch is running, so the result callbacks never update
            // a closed window.
            e.Cancel = _inProcess;
        }

        private void ViewCommandOnExecuted(object sender, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            // DialogResult true tells the caller that the user asked to see the failed documents
            // rather than just closing.
            DialogResult = true;
            Close();
        }

        private void RetryCommandOnExecuted(object sender, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            // Switches back to the progress view before the new run resets counts and flags.
            StatusTemplate = _defaultStatusTemplate;
            Title = "Submission Progress...";
            StartBatchProgress();
        }

        private void CalculateProgressInfo(int value)
        {
            // Progress posts from BeginInvoke can run after the final result has set _inProcess to
            // false; this guard stops them from switching back to the progress template.
            if (!_inProcess) return;
            if (StatusTemplate != _defaultStatusTemplate)
                StatusTemplate = _defaultStatusTemplate;
            Value = value;
            // For example, with 5 documents and the third callback processed, this reads "3 of 5
            // being processed...".
            ProgressInfo = $"{Value} of {MaximumValue} being processed...";
        }

        /// <summary>
        /// Applies a finished run: stores the counts and shows a result template. A channel error
        /// is checked before a login failure, and the completed template is used only when neither
        /// is set.
        /// </summary>
        private void CalculateProgressInfo(int success, int failed)
        {
            SuccCount = success;
            BadCount = failed;
            ProgressInfo = string.Empty;
            if (_isChannelError)
            {
                StatusTemplate = Resources["ConnectErrorTemplate"] as DataTemplate;
                Title = "Connection error";
                return;
            }
            if (_isLoginFailed)
            {
                StatusTemplate = Resources["LoginErrorTemplate"] as DataTemplate;
                Title = "Connection error";
                return;
            }
            StatusTemplate = Resources["CompletedTemplate"] as DataTemplate;
            Title = "Submission results";
        }

        private void StartBatchProgress()
        {
            // Everything below resets state from any previous run, so Retry can call this again on
            // the same instance.
            _inProcess = true;
            _isLoginFailed = _isChannelError = false;
            Height = 220;
            IsRejectedSABS = false;
            AllCount = MaximumValue = _docs.Length;
            SuccCount = BadCount = 0;
            EnableRetry = EnableView = false;
            CalculateProgressInfo(0);
            FailedOcfDocs.Clear();
            ErrorMessage = string.Empty;
            // Counts CommandReceived events for this run only; each run gets a new counter and a
            // new handler.
            int receiveCounter = 0;
            var assignedCallback = new System.ComponentModel.DoWorkEventHandler((s, arg) =>
            {
                // The event may be raised off the UI thread, so the count is only shown through
                // the dispatcher. The posted lambda reads the counter when it runs, so it shows
                // the latest count, not the count at posting time.
                receiveCounter++;
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        CalculateProgressInfo(receiveCounter);
                    }));
            });

            var communicator = new UniversalInfrastructure.Communication.UoServerProcess.Communicator();
            communicator.CommandReceived += assignedCallback;
            // One command per document, built on the UI thread before the work item starts; the
            // catch block uses this array for its failure count.
            var commands = _docs.Select(doc => new HcaiSubmitCommand(doc.Id, doc.OcfType, Environment.MachineName,
                        CommonData.User.UserName, CommonData.SelectedDbDescription.SqlConnectionString,
                        UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.Submit)).ToArray();
            // The blocking send runs on a thread-pool thread, so the dialog stays responsive and
            // keeps receiving progress posts.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    var batch = new UniversalInfrastructure.AbstractLayer.BatchCommand<HcaiSubmitCommand>(commands,
                        CommonData.User.UserName,
                        CommonData.SelectedDbDescription.SqlConnectionString,
                        UniversalInfrastructure.AbstractLayer.AbstractProcessCommand.Actions.Submit);
                    var batchExec = communicator.SendBatchToUniversalTransport(batch,
                        CommonData.SelectedDbDescription.ServerMachineName, UniversalInfrastructure.AbstractLayer.AbstractProcessCommunicator.UniversalTransportHostPort, 120000);
                    // Invoke, not BeginInvoke, so the result is applied synchronously on the UI
                    // thread before the work item ends.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var cmds = batchExec.Commands;
                        var msg = new StringBuilder();
                        // Errors are taken in order of precedence. A non-empty channel error
                        // message wins, then a batch-level exception message. Per-command errors
                        // are collected only when neither is present.
                        if (batchExec.ChannelError != null || !string.IsNullOrEmpty(batchExec.ExceptionMessage) ||
                        cmds.Any(c => !c.IsSuccess) || cmds.Any(c => !string.IsNullOrEmpty(c.ExceptionMessage)))
                        {
                            // A ChannelError with an empty message falls through to the later
                            // branches.
                            if (!string.IsNullOrEmpty(batchExec.ChannelError?.Message))
                            {
                                msg.AppendLine($"UoServer service might stop. {batchExec.ChannelError?.Message}");
                                _isChannelError = true;
                            }
                            else if (!string.IsNullOrEmpty(batchExec.ExceptionMessage))
                            {
                                msg.AppendLine(batchExec.ExceptionMessage);
                                _isChannelError = true;
                            }
                            else
                            {
                                foreach (var cmd in cmds)
                                {
                                    // A command with an exception message is recorded as an
                                    // exception, whatever its IsSuccess value.
                                    if (!string.IsNullOrEmpty(cmd.ExceptionMessage))
                                    {
                                        msg.AppendLine($"{cmd.OcfType} No {cmd.OcfId}: {cmd.ExceptionMessage}");
                                        FailedOcfDocs.Add(new OcfDocFailedOnSubmit
                                        {
                                            Id = cmd.OcfId,
                                            OcfType = cmd.OcfType,
                                            IsException = true,
                                            Error = cmd.ExceptionMessage
                                        });
                                    }
                                    else if (!cmd.IsSuccess)
                                    {
                                        // A failed command's Result is deserialized to read the
                                        // service's error. A rejected SABS command gets fixed
                                        // error text; otherwise the error text or "Information
                                        // Error" is used.
                                        var error = BaseCommunications.TCP.AbstractLayer.AbstractCommunicator.ObjectFromByteArray(cmd.Result)
                                            as Pelterel.HcaiPms.Client.Models.SubmitResponseOCF;
                                        FailedOcfDocs.Add(new OcfDocFailedOnSubmit
                                        {
                                            Id = cmd.OcfId,
                                            OcfType = cmd.OcfType,
                                            IsRejectedSABS = cmd.IsRejectedSABS,
                                            Error = cmd.IsRejectedSABS ? "Non SABS Complaint" : error?.Error?.ToString() ?? "Information Error"
                                        });
                                        // Only service errors with content are added to the
                                        // summary text; the failed-document entry is added either
                                        // way.
                                        if (error?.Error != null)
                                            msg.AppendLine(
                                                $"{cmd.OcfType} No {cmd.OcfId}: {error.Error}");
                                    }
                                }
                            }
                        }
                        ErrorMessage = msg.ToString().Trim();

                        // Every unsuccessful command's Result is deserialized again, separately
                        // from the loop above, so a login error is detected even when a channel or
                        // batch error skipped that loop.
                        _isLoginFailed = cmds.Where(c =>
                            {
                                if (c.IsSuccess)
                                    return false;
                                var error = BaseCommunications.TCP.AbstractLayer.AbstractCommunicator.ObjectFromByteArray(
                                    c.Result) as Pelterel.HcaiPms.Client.Models.SubmitResponseOCF;
                                return error?.Error?.IsHcaiLoginError == true;
                            })
                            .Any();
                        // Retry is offered only for channel or batch-level errors, and not when
                        // any command reported a login error.
                        EnableRetry = !_isLoginFailed && _isChannelError;
                        EnableView = FailedOcfDocs.Any();
                        // A command counts as a success only if IsSuccess is set and it has no
                        // exception message. For example, with 5 commands, 2 clean successes and
                        // one success carrying an exception message, the counts are 2 and 3.
                        var succCnt = cmds.Count(item => item.IsSuccess && string.IsNullOrEmpty(item.ExceptionMessage));
                        IsRejectedSABS = cmds.Any(c => c.IsRejectedSABS);
                        // Taller layout to make room for the SABS rejection notice.
                        if (IsRejectedSABS)
                            this.Height = 280;
                        CalculateProgressInfo(succCnt, cmds.Length - succCnt);
                        // Cleared last, after the result template is set, so the dialog can be
                        // closed only once the outcome is shown.
                        _inProcess = false;
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Any exception counts every document as failed. The error flags stay
                        // cleared, so the completed template is shown with zero successes and
                        // Retry stays disabled.
                        CalculateProgressInfo(0, commands.Count());
                        _inProcess = false;
                        CommonData.ErrorMessage(ex);
                    });
                }
            });
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Closing still goes through DialogOnClosing, so Discard has no effect while a run is
            // in progress.
            Close();
        }

        private void PreviewSummaryCommnd_Executed(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Shows the combined ErrorMessage built by the last run; it is empty when nothing
            // failed.
            CommonData.ErrorMessage(ErrorMessage, "Submission errors and wornings");
        }
    }
}
