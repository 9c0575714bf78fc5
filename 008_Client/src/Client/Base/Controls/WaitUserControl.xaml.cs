/*
 * Shows a waiting animation while the control is visible. When visibility turns on, the storyboard
 * stored in the control's resources under "KeyStoryboard" starts on this control, and when it
 * turns off, that storyboard is removed. ShowText is a string dependency property whose default is
 * null.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Client.Base.Controls {
    /// <summary>
    /// Логика взаимодействия для WaitUserControl.xaml
    /// </summary>
    public partial class WaitUserControl {
        #region Static fields

        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register("ShowText", typeof(string), typeof(WaitUserControl), new PropertyMetadata(null));

        #endregion

        #region Constructors

        public WaitUserControl() {
            InitializeComponent();
        }

        #endregion

        #region Event handling
        
        /// <summary>
        /// If the resource is missing or is not a Storyboard, the visibility change is ignored.
        /// </summary>
        private void UIElementOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            bool value = (bool)e.NewValue;

            var storyboard = Resources["KeyStoryboard"] as Storyboard;

            if (storyboard == null)
                return;

            if (value) {
                // Passing true makes the storyboard controllable, which is what allows the later
                // Remove call on this same control to stop it.
                storyboard.Begin(this, true);
            }
            else {
                // Remove stops the animation clocks for this control, so the animated properties
                // go back to their base values instead of holding the last frame.
                storyboard.Remove(this);
            }
        }

        #endregion

        #region Properties

        public string ShowText
        {
            get { return (string)GetValue(ShowTextProperty); }
            set { SetValue(ShowTextProperty, value); }
        }
        #endregion
        
    }
}
