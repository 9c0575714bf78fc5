/*
 * Lets the user pick one notification type from a supplied list. The constructor relabels the save
 * and discard commands as Ok and Cancel and fills NotificationTypes. The choice bound to Type is
 * copied into Result only on save, and DialogResult tells the caller whether Ok or Cancel ended
 * the dialog.
 */
using System.Collections.Generic;
using Client.Base.Dialogs.AbstractLayer;
using DaltaVel.Models;

namespace DaltaVel.Dialogs
{
    /// <summary>
    /// SelectNotificationTypeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectNotificationTypeDialog
    {
        public static readonly System.Windows.DependencyProperty NotificationTypesProperty =
            System.Windows.DependencyProperty.Register(nameof(NotificationTypes), typeof(IEnumerable<NotificationInfo>), typeof(SelectNotificationTypeDialog));
        /// <summary>
        /// Type holds the current selection while the dialog is open. Unlike Result, it changes
        /// with every pick.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TypeProperty =
            System.Windows.DependencyProperty.Register(nameof(Type), typeof(NotificationInfo), typeof(SelectNotificationTypeDialog));

        public NotificationInfo Result { get; private set; }

        public SelectNotificationTypeDialog(IEnumerable<NotificationInfo> notificationTypes)
        {
            InitializeComponent();

            SaveCommand.Name = "Ok";
            DiscardCommand.Name = "Cancel";
            NotificationTypes = notificationTypes;
        }

        protected override void OnSave(object commandParameter, AbstractDialog.DialogState currentState)
        {
            // If nothing was selected, Result is null even though DialogResult is true.
            Result = Type;
            DialogResult = true;
        }

        protected override void OnDiscard(object commandParameter)
        {
            // Result is not touched on cancel, so after Cancel it keeps its previous value.
            DialogResult = false;
        }

        public IEnumerable<NotificationInfo> NotificationTypes
        {
            get { return (IEnumerable<NotificationInfo>)GetValue(NotificationTypesProperty); }
            set { SetValue(NotificationTypesProperty, value); }
        }

        public NotificationInfo Type
        {
            get { return (NotificationInfo)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

    }
}
