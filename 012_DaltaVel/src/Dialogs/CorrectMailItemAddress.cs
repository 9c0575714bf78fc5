/*
 * A dialog for correcting the address of a mail item, either an email address or a phone number.
 * IsEmail chooses which edit box gets focus when the dialog loads. SendTo holds the edited
 * address, and on save it is copied into Result with DialogResult set to true. The caller must set
 * IsEmail and SendTo before the dialog loads for the focus and the prefilled text to match.
 */
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;

namespace DaltaVel.Dialogs
{
    public partial class CorrectMailItemAddress : AbstractDialog
    {
        public string Result { get; private set; }
        
        public CorrectMailItemAddress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus is chosen once, on Loaded, so changing IsEmail afterwards does not move it. With
        /// the default of false, the phone box gets focus.
        /// </summary>
        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsEmail)
            {
                EmailEditBox.Focus();
            }
            else
            {
                PhoneEditBox.Focus();
            }
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // SendTo has a null default, so Result is null if nothing was ever assigned or typed.
            Result = SendTo;
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Result is left untouched here, so a cancelled dialog keeps whatever Result held
            // before.
            DialogResult = false;
        }

        public bool IsCorrectEnabled
        {
            get => (bool)GetValue(IsCorrectEnabledProperty);
            set => SetValue(IsCorrectEnabledProperty, value);
        }

        public bool IsEmail
        {
            get => (bool)GetValue(IsEmailProperty);
            set => SetValue(IsEmailProperty, value);
        }

        public string SendTo
        {
            get => (string)GetValue(SendToProperty);
            set => SetValue(SendToProperty, value);
        }

        /// <summary>
        /// Defaults to true, so the correction is enabled unless the caller turns it off.
        /// </summary>
        public static readonly DependencyProperty IsCorrectEnabledProperty =
            DependencyProperty.Register("IsCorrectEnabled", typeof(bool), typeof(CorrectMailItemAddress), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEmailProperty =
            DependencyProperty.Register("IsEmail", typeof(bool), typeof(CorrectMailItemAddress), new PropertyMetadata(false));

        public static readonly DependencyProperty SendToProperty =
            DependencyProperty.Register("SendTo", typeof(string), typeof(CorrectMailItemAddress), null);
    }
}
