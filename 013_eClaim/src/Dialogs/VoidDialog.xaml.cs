/*
 * Shows a dialog for choosing a void reason from the constants named "EVENT_REASON". Saving copies
 * the chosen constant's Value into Result and closes. Discarding closes with Result left null.
 */
using System.Windows;
using Client.Base.Dialogs.AbstractLayer;
using System.Windows.Controls;
using Veldenia.Models;
using System.Collections.Generic;
using System.Linq;
using CustomElements;
using eClaim.ViewModels;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for VoidDialog.xaml
    /// </summary>
    public partial class VoidDialog : AbstractDialog
    {
        #region Properties
        /// <summary>
        /// Registered with null metadata, so the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty SelectedVoidReasonProperty = DependencyProperty.Register(nameof(SelectedVoidReason), typeof(EClaimsConstant),
          typeof(VoidDialog), null);  
        public string Result { get; private set; }

        /// <summary>
        /// Where is deferred, so each enumeration filters DbConstants again.
        /// </summary>
        public IEnumerable<EClaimsConstant> VoidReasons { get; } = eClaim.Resources.CommonData.DbConstants.Where(item => item.Name == "EVENT_REASON");
        #endregion

        #region Constructor
        public VoidDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Method
        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Expects a reason to be selected before saving, because SelectedVoidReason starts as
            // null.
            Result = SelectedVoidReason.Value;
            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }
        #endregion

        public EClaimsConstant SelectedVoidReason
        {
            get { return (EClaimsConstant)GetValue(SelectedVoidReasonProperty); }
            set { SetValue(SelectedVoidReasonProperty, value); }
        }
    }
}
