/*
 * Hosts the eClaims settings pages behind one hyperlink menu, and shows one page at a time by
 * setting CurrentViewModel. The constructor loads the menu's template and subscribes every command
 * to a handler that builds a new page view model. It then binds each command's IsEnabled to
 * CurrentViewModel through a type-name converter. Last, it runs one start command, chosen by name.
 * Each page except the default module page opens only when the matching flag in
 * CommonData.eClaimsUserRole is set.
 */
using Client.Base.Converters;
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels.Settings;
using CustomElements.Commands;
using eClaim.Resources;
using eClaim.ViewModels.EClaimSettings;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace eClaim.ViewModels
{
    public class EClaimsHyperlinkMenuViewModel : HyperlinkMenuViewModel
    {
        /// <summary>
        /// The property names are also the keys of the start switch in the constructor, through
        /// nameof, so renaming a command property changes which startCommandName value selects it.
        /// </summary>
        public NamedModelCommand FacilityAndProvidersCommand { get; private set; } = new NamedModelCommand() { Name = "Facility and Providers" };
        public NamedModelCommand ProviderTypesCommand { get; private set; } = new NamedModelCommand() { Name = "Provider Types" };
        public NamedModelCommand UsersCommand { get; private set; } = new NamedModelCommand() { Name = "Users" };
        public NamedModelCommand DefaultModuleCommand { get; private set; } = new NamedModelCommand() { Name = "Default module" };
        public NamedModelCommand LicensingBodiesCommand { get; private set; } = new NamedModelCommand() { Name = "Licensing Bodies" };
        public NamedModelCommand ServiceAndProductCodesCommand { get; private set; } = new NamedModelCommand() { Name = "Service and Product Codes" };
        public NamedModelCommand InsurersCommand { get; private set; } = new NamedModelCommand() { Name = "Insurers" };
        public NamedModelCommand PaymentDistributionCommand { get; } = new NamedModelCommand() { Name = "Payment Distribution" };

        public EClaimsHyperlinkMenuViewModel(
            Window ownerWindow,
            IHyperlinkMenuViewModelManager hyperlinkMenuViewModelManager, 
            string startCommandName = null) : base(ownerWindow, hyperlinkMenuViewModelManager)
        {
            // The menu's look comes from a XAML resource found by file path and template key, so
            // moving or renaming either resource breaks the view.
            ModelTemplate = ResourceHelper.GetViewModelTemplate(
                "EClaimSettings/EclaimsHyperLinkMenuView.xaml", "EclaimsHyperLinkMenuViewTemplate");
            // Handlers must be attached before the start switch below, because Execute raises
            // Executed, and with no subscriber the first page would never be created.
            FacilityAndProvidersCommand.Executed += FacilityAndProvidersCommand_Executed;
            InsurersCommand.Executed += InsurersCommand_Executed;
            LicensingBodiesCommand.Executed += LicensingBodiesCommand_Executed;
            ProviderTypesCommand.Executed += ProviderTypesCommand_Executed;
            UsersCommand.Executed += UsersCommand_Executed;
            DefaultModuleCommand.Executed += DefaultModuleCommand_Executed;
            ServiceAndProductCodesCommand.Executed += ServiceAndProductCodesCommand_Executed;
            PaymentDistributionCommand.Executed += PaymentDistributionCommand_Executed;

            // Each binding feeds CurrentViewModel and the target page's type name to
            // ObjectTypeToBooleanConverter, so a command's enabled state follows which page is
            // showing. Each time CurrentViewModel changes, every binding is evaluated again. The
            // parameter strings must match the page class names that the handlers create.
            BindingOperations.SetBinding(FacilityAndProvidersCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "EclaimsFacilityAndProvidersViewModel" });
            BindingOperations.SetBinding(ProviderTypesCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "EclaimsProviderTypesViewModel" });
            BindingOperations.SetBinding(UsersCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "UsersViewModel" });
            BindingOperations.SetBinding(DefaultModuleCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "DefaultModuleViewModel" });
            BindingOperations.SetBinding(LicensingBodiesCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "EclaimsLicensingBodiesViewModel" });
            BindingOperations.SetBinding(ServiceAndProductCodesCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "EclaimsServiceAndProductCodesViewModel" });
            BindingOperations.SetBinding(InsurersCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "EclaimsInsurersViewModel" });
            BindingOperations.SetBinding(PaymentDistributionCommand, ModelCommand.IsEnabledProperty, new Binding("CurrentViewModel") { Source = this, Converter = new ObjectTypeToBooleanConverter(), ConverterParameter = "PaymentDistributionViewModel" });
            // Without a start name, the menu opens on Facility and Providers, but only if the role
            // allows it.
            if (startCommandName == null)
                startCommandName = nameof(FacilityAndProvidersCommand);

            // The role checks here guard only the first page shown; a name with no case, such as
            // nameof(PaymentDistributionCommand) or any unknown string, runs nothing. For example,
            // if startCommandName is "UsersCommand" and ManageUsers is false, no handler runs, so
            // CurrentViewModel keeps whatever value it had before the switch.
            switch (startCommandName)
            {
                case nameof(FacilityAndProvidersCommand):
                    if (CommonData.eClaimsUserRole.ConfigureProviders)
                        FacilityAndProvidersCommand.Execute(null);
                    break;
                case nameof(ProviderTypesCommand):
                    if (CommonData.eClaimsUserRole.ConfigureProviderTypes)
                        ProviderTypesCommand.Execute(null);
                    break;
                case nameof(UsersCommand):
                    if (CommonData.eClaimsUserRole.ManageUsers)
                        UsersCommand.Execute(null);
                    break;
                // The default module page is the one start page opened with no role flag checked.
                case nameof(DefaultModuleCommand):
                    DefaultModuleCommand.Execute(null);
                    break;
                case nameof(LicensingBodiesCommand):
                    if (CommonData.eClaimsUserRole.ConfigureLicensingBodies)
                        LicensingBodiesCommand.Execute(null);
                    break;
                case nameof(ServiceAndProductCodesCommand):
                    if (CommonData.eClaimsUserRole.ConfigureServiceCodes)
                        ServiceAndProductCodesCommand.Execute(null);
                    break;
                case nameof(InsurersCommand):
                    if (CommonData.eClaimsUserRole.ConfigureParticipatingInsurers)
                        InsurersCommand.Execute(null);
                    break;
            }

        }

        /// <summary>
        /// Each handler builds a fresh page from the owner window, with this menu as its manager.
        /// So every run of a command replaces the page with a new instance and does not reuse the
        /// old one.
        /// </summary>
        private void FacilityAndProvidersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EclaimsFacilityAndProvidersViewModel(OwnerWindow, this);
        }
        private void InsurersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EclaimsInsurersViewModel(OwnerWindow, this);
        }
        private void LicensingBodiesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EclaimsLicensingBodiesViewModel(OwnerWindow, this);
        }
        private void ProviderTypesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EclaimsProviderTypesViewModel(OwnerWindow, this);
        }
        private void UsersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new UsersViewModel(OwnerWindow, this);
        }
        private void DefaultModuleCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new DefaultModuleViewModel(OwnerWindow, this);
        }
        private void ServiceAndProductCodesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new EclaimsServiceAndProductCodesViewModel(OwnerWindow, this);
        }
        private void PaymentDistributionCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CurrentViewModel = new PaymentDistributionViewModel(OwnerWindow, this);
        }
    }
}
