using Client.Base.Dialogs.AbstractLayer;
using CustomElements.Commands;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for BatchProgressDialog.xaml
    /// </summary>
    public partial class BatchProgressDialog
    {
        #region Fields & Constants
        /// <summary>
        /// Headings for the different types of batch requests.
        /// </summary>
        public enum Headings { submission, restoring }
        /// <summary>
        /// Static dependency property for <see cref="MaximumValue"/>.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            "MaximumValue", typeof(int), typeof(BatchProgressDialog), new PropertyMetadata(default(int)));
        /// <summary>
        /// Static dependency property for <see cref="Value"/>.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(BatchProgressDialog), new PropertyMetadata(default(int)));
        /// <summary>
        /// Static dependency property for <see cref="ProgressInfo"/> property.
        /// </summary>
        public static readonly DependencyProperty ProgressInfoProperty = DependencyProperty.Register(
            "ProgressInfo", typeof(string), typeof(BatchProgressDialog));
        /// <summary>
        /// Static dependency property for <see cref="StatusTemplate"/> property.
        /// </summary>
        public static readonly DependencyProperty StatusTemplateProperty = DependencyProperty.Register(
            "StatusTemplate", typeof(DataTemplate), typeof(BatchProgressDialog));

        /// <summary>
        /// Only the submission heading has a title; looking up Headings.restoring throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Headings, string> _titles = new Dictionary<Headings, string>
        {
            {Headings.submission, "Submission progress..."}
        };

        private readonly DataTemplate _defaultStatusTemplate;

        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BatchProgressDialog()
        {
            this.InitializeComponent();
            // Kept so the progress template can be restored after a completion template has
            // replaced it. The value is null if the resource is missing or is not a DataTemplate.
            this._defaultStatusTemplate = this.Resources["ProgressTemplate"] as DataTemplate;
            this.StatusTemplate = this._defaultStatusTemplate;
            this.Title = this._titles[Headings.submission];
            // The discard button is relabelled "Close"; OnDiscard only closes the dialog.
            this.DiscardCommand.Name = "Close";
            this.PreviewSummaryCommand.Executed += this.PreviewSummaryCommand_Executed;
        }
        #endregion
        /// <summary>
        /// Gets the command for previewing the summary.
        /// </summary>
        public NamedModelCommand PreviewSummaryCommand { get; } = new NamedModelCommand { Name = "Preview Summary" };
        /// <summary>
        /// Gets or sets the minimumValue.
        /// </summary>
        public int MinimumValue { get; set; }

        #region Component properties.
        /// <summary>
        /// Gets or sets maximumValue property.
        /// </summary>
        public int MaximumValue
        {
            get { return (int)this.GetValue(MaximumValueProperty); }
            set { this.SetValue(MaximumValueProperty, value); }
        }
        /// <summary>
        /// Gets or sets value property.
        /// </summary>
        public int Value
        {
            get { return (int)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Gets or sets the <see cref="ProgressInfo"/> property.
        /// </summary>
        public string ProgressInfo
        {
            get { return (string)this.GetValue(ProgressInfoProperty); }
            set { this.SetValue(ProgressInfoProperty, value); }
        }
        /// <summary>
        /// Gets or sets the <see cref="StatusTemplate"/> property.
        /// </summary>
        public DataTemplate StatusTemplate
        {
            get { return (DataTemplate)this.GetValue(StatusTemplateProperty); }
            set { this.SetValue(StatusTemplateProperty, value); }
        }
        #endregion

        #region Methods.
        /// <summary>
        /// Calculates the <see cref="ProgressInfo"/> value.
        /// </summary>
        /// <param name="value">The number of currently processed claims.</param>
        public void CalculateProgressInfo(int value)
        {
            // A completion template may have been shown by the other overload; swapping back lets
            // the same dialog report a new run.
            if (this.StatusTemplate != this._defaultStatusTemplate)
            {
                this.StatusTemplate = this._defaultStatusTemplate;
            }
            this.Value = value;
            // MaximumValue must be set first, e.g. value 3 with MaximumValue 10 gives "3 of 10
            // being processed...".
            this.ProgressInfo = $"{Value} of {this.MaximumValue} being processed...";
        }
        /// <summary>
        /// Calculates the <see cref="ProgressInfo"/> and success and failure states.
        /// </summary>
        /// <param name="success">The number of successful notifications.</param>
        /// <param name="failed">The number of failed notifications.</param>
        public void CalculateProgressInfo(int success, int failed)
        {
            // Only a failure count of exactly zero picks CompletedTemplate; any other value,
            // including a negative one, shows the with-errors template.
            this.StatusTemplate = failed == 0 ?
                this.Resources["CompletedTemplate"] as DataTemplate :
                this.Resources["CompletedWithErrorsTemplate"] as DataTemplate;
            // For example, 8 and 2 give "Success 8; failed: 2". Value and MaximumValue are left
            // unchanged.
            this.ProgressInfo = $"Success {success}; failed: {failed}";
        }
        #endregion

        #region Overrides of AbstractDialog
        /// <inheritdoc/>
        protected override void OnDiscard(object commandParameter) => this.Close();
        #endregion

        #region Command Handlers
        private void PreviewSummaryCommand_Executed(object sender, DoWorkEventArgs e)
        {
        }
        #endregion
    }
}
