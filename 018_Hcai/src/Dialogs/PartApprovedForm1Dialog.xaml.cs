/*
 * Dialog whose save closes it with DialogResult true only when NoErrors holds. Discard closes it
 * without setting a result.
 */
using System.Windows;

namespace Hcai.Dialogs
{
    public partial class PartApprovedForm1Dialog
    {
        private bool _inited;

        public PartApprovedForm1Dialog()
        {
            InitializeComponent();
        }

        private void DialogOnLoaded(object sender, RoutedEventArgs e)
        {
            if (_inited)
                return;
            _inited = true;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // While NoErrors is false, save leaves the dialog open.
            if (!NoErrors)
                return;

            DialogResult = true;
            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }
    }
}
