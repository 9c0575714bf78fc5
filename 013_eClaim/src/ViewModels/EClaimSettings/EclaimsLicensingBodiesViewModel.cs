/*
 * Lists, adds, edits and removes eClaims licensing bodies through the base table-of-contents view
 * model. OnRefresh loads all bodies sorted by description on a worker task and sets
 * LicensingBodies and SelectedLicensingBody on the UI thread, keeping the prior selection by id.
 * Add puts a new detached entity in SelectedLicensingBody, edit changes the loaded one in place,
 * and OnSave adds it to DbContext only in the adding state before saving. Removal is refused while
 * any provider registration or staff type still refers to the body.
 */
using Client.Base.ViewModels;
using Client.Base.ViewModels.AbstractLayer;
using CustomElements.Commands;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;
using GeneralLogInfrastructure;
using eClaim.Models;
using eClaim.Resources;

namespace eClaim.ViewModels.EClaimSettings
{
    public class EclaimsLicensingBodiesViewModel : TableOfContentsViewModel
    {
        public EclaimsLicensingBodiesViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // Log entries from this view are filed under the SIGN_IN_OUT category.
            GeneralLogCategory = GeneralLogManager.LogCategories.SIGN_IN_OUT;
            ConfirmationItemName = "licensing body";
            TemplatesResourceDictionary = "EClaimSettings/EclaimsLicensingBodiesView.xaml";
            ViewTemplate = "EclaimsLicensingBodiesViewTemplate";
            AddTemplate = "EclaimsAddLicensingBodiesViewTemplate";
            EditTemplate = "EclaimsEditLicensingBodiesViewTemplate";
            AddCommand.Name += " Licensing Body";

            ModelTemplate = Resources.ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);

            Refresh(SearchObject);

            InvolveModificationListener();
            StartModificationListener(EClaimCommandsModel.NewClaimName + "-EClaimsLicensingBody");
        }

        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;
            // 0 when nothing is selected; used to reselect the same body after the reload, or null
            // if it is gone.
            var licenseBodyId = SelectedLicensingBody?.ID ?? 0;

            var task = new Task(() =>
            {
                // Exceptions are caught inside the task and passed back through the captured
                // variable, so awaiting the task does not throw; errors inside the Dispatcher
                // callback are not caught here.
                try
                {
                    var licensingBodyList = DbContext.EClaimsLicensingBodies.OrderBy(body => body.Description).ToList();
                    // Posted to the UI thread without waiting, so the list may be set after
                    // OnRefresh returns.
                    Dispatcher.BeginInvoke(new Action<IEnumerable<EClaimsLicensingBody>>((licensingBodies) =>
                    {
                        LicensingBodies = new System.Collections.ObjectModel.ObservableCollection<EClaimsLicensingBody>(licensingBodies);
                        SelectedLicensingBody = licensingBodies.FirstOrDefault(item => item.ID == licenseBodyId);
                    }), licensingBodyList);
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

        protected override void OnAdd(object commandParameter)
        {
            DiscardCommand.Name = "Discard";
            // New bodies start available; the entity stays outside DbContext until OnSave adds it.
            SelectedLicensingBody = new EClaimsLicensingBody() { IsAvailable = true };
            
        }

        protected override void OnEdit(object commandParameter)
        {
            // Edits go straight into the loaded SelectedLicensingBody, so OnSave only needs
            // SaveChanges; only the button caption is set here.
            DiscardCommand.Name = "Discard changes";
        }

        protected override void OnRemove(object commandParameter)
        {
            if (SelectedLicensingBody == null)
                return;

            // A body still referenced by a provider registration or a staff type cannot be
            // deleted; the user gets a warning and nothing changes.
            if (DbContext.eClaimsProviderRegistrations.Any(r => r.EClaimsLicensingBody != null && r.EClaimsLicensingBody.ID == SelectedLicensingBody.ID) 
                || DbContext.StaffTypes.Any(s => s.EClaimsLicensingBodyId == SelectedLicensingBody.ID))
            {
                CommonData.WarningMessage($"'{SelectedLicensingBody.Description}' is linked to " +
                        $"one or more provider type or providers", "Warning");
                return;
            }

            DbContext.EClaimsLicensingBodies.Remove(SelectedLicensingBody);
            DbContext.SaveChanges(ModificationListener);
            // ID and Description are read from the removed entity for the log entry.
            LogManager.AddItemToLog(nameof(EClaimsLicensingBody), SelectedLicensingBody.ID.ToString(),
                GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"'{SelectedLicensingBody.Description}' is {LogAction}.");
        }

        protected override void OnSave(object commandParameter, ViewModelState currentState)
        {
            // Only adding needs Add; in the editing state the loaded entity's changes are saved as
            // they are.
            if (currentState == ViewModelState.adding)
                DbContext.EClaimsLicensingBodies.Add(SelectedLicensingBody);

            DbContext.SaveChanges(ModificationListener);
            LogManager.AddItemToLog(nameof(EClaimsLicensingBody), SelectedLicensingBody.ID.ToString(),
                GeneralLogCategory, EClaimCommandsModel.NewClaimName, $"'{SelectedLicensingBody.Description}' is {LogAction}.");
        }

        public System.Collections.ObjectModel.ObservableCollection<EClaimsLicensingBody> LicensingBodies
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<EClaimsLicensingBody>)GetValue(LicensingBodiesProperty); }
            set { SetValue(LicensingBodiesProperty, value); }
        }

        public static readonly DependencyProperty LicensingBodiesProperty =
            DependencyProperty.Register("LicensingBodies", typeof(System.Collections.ObjectModel.ObservableCollection<EClaimsLicensingBody>), typeof(EclaimsLicensingBodiesViewModel));


        public EClaimsLicensingBody SelectedLicensingBody
        {
            get { return (EClaimsLicensingBody)GetValue(SelectedLicensingBodyProperty); }
            set { SetValue(SelectedLicensingBodyProperty, value); }
        }

        public static readonly DependencyProperty SelectedLicensingBodyProperty =
            DependencyProperty.Register("SelectedLicensingBody", typeof(EClaimsLicensingBody), typeof(EclaimsLicensingBodiesViewModel));
    }
}
