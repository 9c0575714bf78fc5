using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Models;
using Client.Base.Resources;
using Client.Base.Windows;
using CustomElements.Commands;
using UniversalCommunications.Notifications;

namespace Client.Base.ViewModels.AbstractLayer
{
    /// <summary>
    /// A page shown in its own SeparateWindow (a document editor or preview): it sets the window's
    /// title and header, shows an error line, and may keep the window from closing.
    /// </summary>
    public abstract class SeparateWindowViewModel : TableOfContentsViewModel
    {
        public const string ChargesObjectType = "ClientCaseCharges";

        public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register(nameof(WindowTitle), typeof(string), typeof(SeparateWindowViewModel),
            new PropertyMetadata((d, e) => { var window = ((SeparateWindowViewModel)d).OwnerWindow; if (window != null) window.Title = (string)e.NewValue; }));
        public static readonly DependencyProperty HeaderTitleProperty = DependencyProperty.Register(nameof(HeaderTitle), typeof(string), typeof(SeparateWindowViewModel));
        public static readonly DependencyProperty ErrorInfoProperty = DependencyProperty.Register(nameof(ErrorInfo), typeof(string), typeof(SeparateWindowViewModel));

        protected SeparateWindowViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager)
            : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            if (ownerWindow != null)
                ownerWindow.Closing += OnOwnerWindowClosing;
        }

        /// <summary>
        /// The SeparateWindow this page is shown in (null when it is shown elsewhere).
        /// </summary>
        public new SeparateWindow OwnerWindow => base.OwnerWindow as SeparateWindow;

        public string WindowTitle
        {
            get => (string)GetValue(WindowTitleProperty);
            set => SetValue(WindowTitleProperty, value);
        }

        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }

        public string ErrorInfo
        {
            get => (string)GetValue(ErrorInfoProperty);
            set => SetValue(ErrorInfoProperty, value);
        }

        /// <summary>
        /// The buttons of the window's header, in the order shown.
        /// </summary>
        public ObservableCollection<NamedModelCommand> HeaderPanelCommands { get; } = new ObservableCollection<NamedModelCommand>();

        public string DiscardDraftMessage { get; set; } = "The draft will be deleted. Do you want to continue?";

        public string DiscardDraftHeader { get; set; } = "Discard draft";

        /// <summary>
        /// Cancel e to keep the window open.
        /// </summary>
        protected virtual void OnOwnerWindowClosing(object sender, CancelEventArgs e)
        {
        }

        public override void Dispose()
        {
            if (base.OwnerWindow != null)
                base.OwnerWindow.Closing -= OnOwnerWindowClosing;
            base.Dispose();
        }

        /// <summary>
        /// Tells the clients listening on the charges of each case that the invoice billed them
        /// (object id "ClientCaseCharges-caseId"), so their lists of unbilled charges reload.
        /// Sent on a pool thread; errors are ignored.
        /// </summary>
        public static void SendAboutChargesIsInvoiced(UniversalCPRContext dbContext, double invoiceId)
        {
            var caseIds = dbContext.ClientCaseCharges.Where(charge => charge.InvoiceID == invoiceId).Select(charge => charge.CaseID).Distinct().ToList();
            var serverMachineName = CommonData.SelectedDbDescription.ServerMachineName;
            var userName = CommonData.User?.UserName;
            Task.Run(() =>
            {
                var listener = new ModificationListener(serverMachineName, 48661, 2000, 0);
                foreach (var caseId in caseIds)
                    listener.Notify(Guid.NewGuid().ToString(), CommonData.CreateDocumentId(ChargesObjectType, caseId), Environment.MachineName, userName, CommonData.AppId);
            });
        }

        /// <summary>
        /// Same notice when the invoice gives its charges back (call it before they are unlinked).
        /// </summary>
        public static void SendAboutChargesIsUnInvoiced(UniversalCPRContext dbContext, double invoiceId) => SendAboutChargesIsInvoiced(dbContext, invoiceId);
    }
}
