/*
 * Settings screen for eClaims payment distribution. It loads the change log, the payment methods
 * and the eClaims insurers. It lets the user switch global auto distribution, switch it per
 * insurer and pick the default payment method, and each change writes a PaymentDistributionLog
 * entry stamped with the current user and the module "eClaims". Loading runs on a background task
 * and hands its results to the UI thread. The method choice and the insurer switch save through
 * the shared DbContext that also loaded those entities, while the global switch saves its log
 * through a separate short-lived context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Client.Base.Models;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using eClaim.Dialogs;
using eClaim.Resources;
using Veldenia.Models;

namespace eClaim.ViewModels.EClaimSettings
{
    public class PaymentDistributionViewModel : TableOfContentsViewModel
    {
        private const string DefaultDescriptionMessage = "Auto payment distribution set to";
        public static readonly DependencyProperty PaymentDistributionLogsProperty = DependencyProperty.Register("PaymentDistributionLogs", typeof(IEnumerable<PaymentDistributionLog>), typeof(PaymentDistributionViewModel), null);
        public static readonly DependencyProperty IsAutoPaymentDistributionProperty;
        public static readonly DependencyProperty PaymentMethodsProperty;
        public static readonly DependencyProperty SelectedPaymentMethodProperty;
        public static readonly DependencyProperty InsurersProperty;
        public static readonly DependencyProperty SelectedInsurerProperty;
        public ModelCommand SwitchPaymentDistributionCommand { get; set; } = new ModelCommand();
        public ModelCommand SwitchInsurerPaymentDistributionCommand { get; set; } = new ModelCommand();
        public NamedModelCommand ViewLogCommand { get; set; } = new NamedModelCommand
        {
            Name = "Log"
        };
        public IEnumerable<PaymentDistributionLog> PaymentDistributionLogs
        {
            get { return (IEnumerable<PaymentDistributionLog>)GetValue(PaymentDistributionLogsProperty); }
            set { SetValue(PaymentDistributionLogsProperty, value); }
        }
        public bool IsAutoPaymentDistribution
        {
            get { return (bool)GetValue(IsAutoPaymentDistributionProperty); }
            set { SetValue(IsAutoPaymentDistributionProperty, value); }
        }
        public IEnumerable<PaymentMethod> PaymentMethods
        {
            get { return (IEnumerable<PaymentMethod>)GetValue(PaymentMethodsProperty); }
            set { SetValue(PaymentMethodsProperty, value); }
        }

        public PaymentMethod SelectedPaymentMethod
        {
            get { return (PaymentMethod)GetValue(SelectedPaymentMethodProperty); }
            set { SetValue(SelectedPaymentMethodProperty, value); }
        }

        public IEnumerable<Third_Party> Insurers
        {
            get { return (IEnumerable<Third_Party>)GetValue(InsurersProperty); }
            set { SetValue(InsurersProperty, value); }
        }
        public Third_Party SelectedInsurer
        {
            get { return (Third_Party)GetValue(SelectedInsurerProperty); }
            set { SetValue(SelectedInsurerProperty, value); }
        }

        /// <summary>
        /// Registers the remaining properties once per type before any instance exists;
        /// SelectedPaymentMethod is the only property in this class with a change callback.
        /// </summary>
        static PaymentDistributionViewModel()
        {
            IsAutoPaymentDistributionProperty = DependencyProperty.Register("IsAutoPaymentDistribution", typeof(bool), typeof(PaymentDistributionViewModel), null);
            PaymentMethodsProperty = DependencyProperty.Register("PaymentMethods", typeof(IEnumerable<PaymentMethod>), typeof(PaymentDistributionViewModel), null);
            // Runs only when the selected object changes, and a null selection is ignored.
            // Otherwise the new method is flagged as the eClaim default; if a method was selected
            // before, its flag is cleared and a log naming the new method is added. Example: the
            // first load selects the default method with no previous one, so no log is written;
            // switching from one method to another later clears the first, flags the second and
            // logs "Payment method set to '<name>'".
            SelectedPaymentMethodProperty = DependencyProperty.Register("SelectedPaymentMethod", typeof(PaymentMethod), typeof(PaymentDistributionViewModel), new PropertyMetadata((DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            {
                var viewModel = d as PaymentDistributionViewModel;
                var oldValue = e.OldValue as PaymentMethod;
                var newValue = e.NewValue as PaymentMethod;

                if (newValue == null)
                {
                    return;
                }

                newValue.IseClaimDefault = true;

                if (oldValue != null)
                {
                    oldValue.IseClaimDefault = false;
                    PaymentDistributionLog paymentDistributionLog = new PaymentDistributionLog
                    {
                        ChangeDate = DateTime.Now,
                        Description = "Payment method set to '" + newValue.PaymentMethod1 + "'",
                        IsAutoPaymentDistribution = viewModel.IsAutoPaymentDistribution,
                        ModuleName = "eClaims",
                        UserName = CommonData.User.UserName,
                        IsInsurerPaymentDistribution = false
                    };
                   
                    viewModel.DbContext.PaymentDistributionLogs.Add(paymentDistributionLog);
                }

                try
                {
                    // Saves on the shared context whether or not a log was added, so the default
                    // flags on methods loaded through it are stored as well; failures are reported
                    // instead of thrown out of the callback.
                    viewModel.DbContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    CommonData.ErrorMessage(ex, 5);
                }
            }));
            InsurersProperty = DependencyProperty.Register("Insurers", typeof(IEnumerable<Third_Party>), typeof(PaymentDistributionViewModel), null);
            SelectedInsurerProperty = DependencyProperty.Register("SelectedInsurer", typeof(Third_Party), typeof(PaymentDistributionViewModel), null);
        }
        public PaymentDistributionViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            SwitchPaymentDistributionCommand.Executed += SwitchPaymentDistributionCommand_Executed;
            SwitchInsurerPaymentDistributionCommand.Executed += SwitchInsurerPaymentDistributionCommand_Executed;
            ViewLogCommand.Executed += ViewLogCommand_Executed;
            TemplatesResourceDictionary = "EClaimSettings/PaymentDistributionView.xaml";
            ViewTemplate = "PaymentDistributionViewTemplate";
            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh(SearchObject);
        }

        /// <summary>
        /// The queries run inside a started Task so the database work stays off the UI thread. Any
        /// exception is caught and returned instead of thrown, so a null result means the queries
        /// succeeded.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            Task task = new Task(() =>
            {
                try
                {
                    // Keeps only eClaims entries for the global setting and method changes, newest
                    // first by Id; insurer-specific entries are excluded.
                    List<PaymentDistributionLog> logs = (from item in DbContext.PaymentDistributionLogs
                                                         where item.ModuleName == "eClaims"
                                                         where item.IsInsurerPaymentDistribution == false
                                                         orderby item.Id descending
                                                         select item).ToList();
                    List<PaymentMethod> paymentMethods = (from item in DbContext.PaymentMethods
                                                          orderby item.PaymentMethod1
                                                          select item).ToList();
                    // An insurer qualifies only with a non-empty eClaims insurer id and the
                    // available flag set, and the list is sorted by display name.
                    List<Third_Party> insurers = (from insurance in DbContext.Third_Party
                                                  where !string.IsNullOrEmpty(insurance.eClaimsInsurerID)
                                                  where insurance.eClaimsIsAvailable
                                                  orderby insurance.eClaimsDisplayCompanyName
                                                  select insurance).ToList();

                    // Dependency properties must be set on the dispatcher's thread, so the results
                    // are posted there; BeginInvoke does not wait, so these assignments can run
                    // after the awaited task has finished.
                    Dispatcher.BeginInvoke(new Action<IEnumerable<PaymentDistributionLog>>((IEnumerable<PaymentDistributionLog> distributionLogs) =>
                    {
                        // PaymentMethods is set before the selection, which is looked up in it and
                        // fires the save callback; if no method is flagged as default, the
                        // selection is null and the callback returns early.
                        PaymentMethods = paymentMethods;
                        SelectedPaymentMethod = PaymentMethods.FirstOrDefault(item => item.IseClaimDefault);
                        PaymentDistributionLogs = distributionLogs;
                        // The global flag comes from CommonData, not from the logs loaded here.
                        IsAutoPaymentDistribution = CommonData.IsAutoPaymentDistribution;
                        Insurers = insurers;
                    }), logs);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });

            task.Start();

            await task;

            return exception;
        }

        private void SwitchPaymentDistributionCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Ignores a missing or non-bool argument; the bool is the new global state.
            if (!(e.Argument is bool isAutoPaymentDistribution))
            {
                return;
            }

            IsAutoPaymentDistribution = isAutoPaymentDistribution;

            PaymentDistributionLog paymentDistributionLog = new PaymentDistributionLog
            {
                ChangeDate = DateTime.Now,
                Description = isAutoPaymentDistribution ? "Auto payment distribution set to ON" : "Auto payment distribution set to OFF",
                IsAutoPaymentDistribution = isAutoPaymentDistribution,
                ModuleName = "eClaims",
                UserName = CommonData.User.UserName,
                IsInsurerPaymentDistribution = false
            };

            try
            {
                // A separate context that is disposed after use, so only this log entry is saved
                // and pending changes on the shared DbContext are left untouched.
                using (UniversalCPRContext universalCPRContext = new UniversalCPRContext())
                {
                    universalCPRContext.PaymentDistributionLogs.Add(paymentDistributionLog);
                    universalCPRContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, 5);
            }
        }

        private void SwitchInsurerPaymentDistributionCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (!(e.Argument is bool isAutoPaymentDistribution))
            {
                return;
            }

            // Without a selected insurer there is nothing to switch, so neither the flag nor the
            // log changes.
            if (SelectedInsurer == null)
            {
                return;
            }

            // The flag is set on the insurer entity itself and reaches the database through the
            // shared SaveChanges below when that context loaded the insurer, as OnRefresh does.
            SelectedInsurer.eClaimAutoPaymentDistribution = isAutoPaymentDistribution;

            // The description quotes the insurer's display name and is followed by ON or OFF; the
            // entry is marked as insurer-specific, so the log list in OnRefresh leaves it out.
            var message = $"\"{SelectedInsurer.eClaimsDisplayCompanyName}\" payment distribution set to";

            PaymentDistributionLog paymentDistributionLog = new PaymentDistributionLog
            {
                ChangeDate = DateTime.Now,
                Description = isAutoPaymentDistribution ? $"{message} ON" : $"{message} OFF",
                IsAutoPaymentDistribution = isAutoPaymentDistribution,
                ModuleName = "eClaims",
                UserName = CommonData.User.UserName,
                IsInsurerPaymentDistribution = true
            };

            try
            {
                // Save errors are shown through CommonData.ErrorMessage and not rethrown, the same
                // way as the other save paths.
                DbContext.PaymentDistributionLogs.Add(paymentDistributionLog);
                DbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                CommonData.ErrorMessage(ex, 5);
            }
        }

        private void ViewLogCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Owned by the screen's window so the modal dialog stays in front of it; ShowDialog
            // blocks until the dialog closes.
            Window window = new AutoPaymentDistributionLogDialog
            {
                Owner = OwnerWindow
            };

            window.ShowDialog();
        }
    }
}
