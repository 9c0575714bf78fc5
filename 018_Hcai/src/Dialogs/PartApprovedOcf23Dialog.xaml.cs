/*
 * Dialog that closes with a true result on save only while the inherited NoErrors flag holds, and
 * closes without setting a result on discard.
 */
using System.Windows.Markup;
using Client.Base.Dialogs.AbstractLayer;

namespace Hcai.Dialogs
{
    public partial class PartApprovedOcf23Dialog : AbstractDialog, IComponentConnector
    {
        public PartApprovedOcf23Dialog()
        {
            this.InitializeComponent();

        }

        protected override void OnSave(object commandParameter, AbstractDialog.DialogState currentState)
        {
            // With errors present, save does nothing and the dialog stays open.
            if (!this.NoErrors)
                return;

            // A true DialogResult tells the caller that the save was accepted.
            this.DialogResult = new bool?(true);
            this.Close();

        }

        protected override void OnDiscard(object commandParameter)
        {
            this.Close();
        }
    }
}
