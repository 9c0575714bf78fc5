using Client.Base.Dialogs.AbstractLayer;
using System.Windows;
using System.Windows.Controls;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for TermsAndConditionsDialog.xaml
    /// </summary>
    public partial class TermsAndConditionsDialog : AbstractDialog
    {
        public bool Result { get; private set; } = false;

        /// <summary>
        /// Parameterless constructor for the designer; the runtime one below sets the size,
        /// visibility and button labels.
        /// </summary>
        public TermsAndConditionsDialog() // for design mode only
        {
            InitializeComponent();
        }

        public TermsAndConditionsDialog(bool isReadOnly = false, bool isBatch = false, string acceptLabel = "ACCEPT", string closeLabel = "CLOSE")
        {
            InitializeComponent();

            // Size is fixed to the full work-area height and the window is pinned to the top and
            // centered horizontally.
            ResizeMode = System.Windows.ResizeMode.NoResize; // removing the resizemode of the form for control the diminsions of the ceating form
            // Example: a 1040-pixel work area gives a 1046-pixel window.
            Height = SystemParameters.WorkArea.Height + 6;   // setting the height of form to max height of the current Dektop
            MaxHeight = Height;                              // setting the maxheight of the form to its height 
            MinHeight = 0;                                   // setting the minheight of the form to zero reason for same height with top value
            Top = 0;                                         // setting the starting point to to zero
            // Uses the width set in XAML, so that width must be known before this runs.
            Left = (SystemParameters.WorkArea.Width / 2) - (this.Width / 2);                       // centering the form horizontally

            // Read-only mode hides the accept button, leaving only close.
            IsSaveVisible = isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            IsBatchCommentVisible = isBatch ? Visibility.Visible : Visibility.Collapsed;

            // Button captions come from the caller; defaults are ACCEPT and CLOSE.
            SaveCommand.Name = acceptLabel;
            DiscardCommand.Name = closeLabel;
        }

        /// <summary>
        /// Result becomes true only here, so closing any other way leaves it false.
        /// </summary>
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // the return data must be sent through the Result property
            Result = true;

            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            // any data retrive operation is fruitless, so this operation can be immidiately performed

            Close();
        }

        /// <summary>
        /// dependency property of the save button
        /// </summary>
        public Visibility IsSaveVisible
        {
            get { return (Visibility)GetValue(IsSaveVisibleProperty); }
            set { SetValue(IsSaveVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsSaveVisibleProperty =
            DependencyProperty.Register("IsSaveVisible", typeof(Visibility), typeof(TermsAndConditionsDialog));


        /// <summary>
        /// dependency property of the batch comment
        /// </summary>
        public Visibility IsBatchCommentVisible
        {
            get { return (Visibility)GetValue(IsBatchCommentVisibleProperty); }
            set { SetValue(IsBatchCommentVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsBatchCommentVisibleProperty =
            DependencyProperty.Register("IsBatchCommentVisible", typeof(Visibility), typeof(TermsAndConditionsDialog));
    }
}
