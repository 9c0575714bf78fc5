/*
 * Pulls OCF status updates for a date range, an optional client and an OCF type, and lists the
 * resulting status rows one page at a time. SyncCommand loads the matching documents and asks the
 * user to confirm. It then runs BatchSyncProgressDialog over them and records which documents
 * changed before refreshing. OnRefresh reloads the status map with the same criteria plus every
 * recently synced or changed document, and flags the changed rows on the current page.
 * RefreshCommand clears that sync state, and EditOrPreviewCommand opens a preview window chosen by
 * the row's OCF type.
 */
namespace Hcai.ViewModels.SynchronizeStatus
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Pelterel.HcaiPms.Client.Enums;
    using Client.Base.Extensions;
    using Client.Base.ViewModels;
    using Client.Base.ViewModels.AbstractLayer;
    using CustomElements.Commands;
    using CustomElements.Extensions;
    using CustomElements.Validation.Management;
    using Dialogs;
    using DbWork;
    using Hcai.Models;
    using Hcai.Resources;
    using Veldenia.Models;
    using ViewModels.Previews;

    public class SynchronizeBulkViewModel : TableOfContentsNavigatedViewModel, ITableOfContentViewModelManager, IHyperlinkMenuViewModelManager
    {
        /// <summary>
        /// Documents the last batch sync reported as changed. OnRefresh uses them to set
        /// StatusChanged on matching rows, and they are replaced only when the dialog reports
        /// changes.
        /// </summary>
        private List<OcfDocInfo> ChangedDocItems { get; set; } = new List<OcfDocInfo>();

        /// <summary>
        /// Every document sent to the last batch sync. They stay in the refresh filter, through
        /// FixDocs, until RefreshCommand clears them or the next sync starts.
        /// </summary>
        private List<OcfDocInfo> SyncedDocItems { get; set; } = new List<OcfDocInfo>();

        public NamedModelCommand RefreshCommand { get; set; } = new NamedModelCommand { Name = "Refresh" };
        public NamedModelCommand SyncCommand { get; set; } = new NamedModelCommand { Name = "Sync" };
        public ModelCommand EditOrPreviewCommand { get; } = new ModelCommand();

        public static readonly DependencyProperty TextInfoProperty = DependencyProperty.Register(nameof(TextInfo), typeof(string), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty ResultInfoProperty = DependencyProperty.Register(nameof(ResultInfo), typeof(string), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register(nameof(StartDate), typeof(DateTime), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register(nameof(EndDate), typeof(DateTime), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty ClientProperty = DependencyProperty.Register(nameof(Client), typeof(Client), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty ClientsProperty = DependencyProperty.Register(nameof(Clients), typeof(IEnumerable<Client>), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty OcfTypeProperty = DependencyProperty.Register(nameof(OcfType), typeof(string), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty OcfTypesProperty = DependencyProperty.Register(nameof(OcfTypes), typeof(List<string>), typeof(SynchronizeBulkViewModel));
        public static readonly DependencyProperty ChangedItemsProperty = DependencyProperty.Register(nameof(ChangedItems), typeof(List<HcaiTableLineVm>), typeof(SynchronizeBulkViewModel));

        public string TextInfo
        {
            get => (string)GetValue(TextInfoProperty);
            set => SetValue(TextInfoProperty, value);
        }

        public string ResultInfo
        {
            get => (string)GetValue(ResultInfoProperty);
            set => SetValue(ResultInfoProperty, value);
        }

        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        public Client Client
        {
            get => (Client)GetValue(ClientProperty);
            set => SetValue(ClientProperty, value);
        }

        public IEnumerable<Client> Clients
        {
            get => (IEnumerable<Client>)GetValue(ClientsProperty);
            set => SetValue(ClientsProperty, value);
        }

        public string OcfType
        {
            get => (string)GetValue(OcfTypeProperty);
            set => SetValue(OcfTypeProperty, value);
        }

        public List<string> OcfTypes
        {
            get => (List<string>)GetValue(OcfTypesProperty);
            set => SetValue(OcfTypesProperty, value);
        }

        public List<HcaiTableLineVm> ChangedItems
        {
            get => (List<HcaiTableLineVm>)GetValue(ChangedItemsProperty);
            set => SetValue(ChangedItemsProperty, value);
        }

        public SynchronizeBulkViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            TemplatesResourceDictionary = "SynchronizeStatus/SynchronizeView.xaml";
            ViewTemplate = "SynchronizeStatusViewTemplate";
            ConfirmationItemName = "Sync";
            DiscardCommand.Name = "Discard";
            Searchable = false;

            SyncCommand.Executed += SyncCommand_Executed;
            EditOrPreviewCommand.Executed += EditOrPreviewCommand_Executed;
            // Clearing both lists before reloading means the next refresh passes an empty FixDocs
            // and marks no row as changed.
            RefreshCommand.Executed += (_, args) =>
            {
                TextInfo = string.Empty;
                ResultInfo = string.Empty;
                ChangedDocItems.Clear();
                SyncedDocItems.Clear();
                RefreshLists();
            };

            // Only active clients with at least one MVA case are offered. ToArray runs the query
            // first, so sorting by ClientNameLf happens in memory.
            Clients = DbContext.Clients.Where(c => c.active_client != 0 && c.Client_Case.Any(cc => cc.CaseType.Equals("MVA"))).ToArray()
                    .OrderBy(c => c.ClientNameLf);
            ChangedItems = new List<HcaiTableLineVm>();

            OcfType = string.Empty;
            // Every DocumentType except OCF5, OCF6 and Form1 is offered, converted to its local
            // string and sorted alphabetically.
            OcfTypes = Enum.GetValues(typeof(DocumentType)).OfType<DocumentType>().Where(d => d != DocumentType.OCF5 && d != DocumentType.OCF6 && d != DocumentType.Form1).Select(DocumentTypeHelper.ToLocalString)
                .OrderBy(t => t).ToList();

            // The default range runs from three days before today up to today.
            StartDate = DateTime.Today.AddDays(-3);
            EndDate = DateTime.Today;
            TextInfo = "Use criteria above to pull OCF status update from HCAI";
            ResultInfo = string.Empty;

            ModelTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
            Refresh();
            InvolveModificationListener();
            StartModificationListener("UoServer-" + DbContext.GetDatabaseName());
        }

        /// <summary>
        /// Explicit interface member that exposes this object's own Dispatcher to the hyperlink
        /// menu manager.
        /// </summary>
        System.Windows.Threading.Dispatcher IHyperlinkMenuViewModelManager.Dispatcher => Dispatcher;

        protected override async Task<Exception> OnRefresh(object search = null)
        {
            Exception exception = null;

            // changedDocItems is a snapshot taken on the calling thread, so the worker reads a
            // fixed list even if ChangedDocItems is reassigned later. ids merges the changed and
            // synced documents, dropping any synced one whose Id and OcfType pair is already
            // present.
            var changedDocItems = ChangedDocItems.ToList();
            var ids = ChangedDocItems.ToList();
            SyncedDocItems.ForEach(d =>
            {
                if (!ids.Any(x => x.Id == d.Id && x.OcfType == d.OcfType))
                {
                    ids.Add(d);
                }
            });

            // To is EndDate plus 23 hours, so with EndDate at midnight the range reaches 23:00 on
            // the end day. ClientId is 0 when no client is selected.
            var filter = new OcfFilter
            {
                From = StartDate,
                To = EndDate.AddHours(23),
                OcfType = OcfType,
                ClientId = (int?)Client?.client_id ?? 0,
                FixDocs = ids
            };


            var pageSize = PageListSize;
            // From is the 1-based index of the first row on the page. For example From 26 skips 25
            // rows, and From 0 or 1 skips none.
            var toSkip = (From > 0 ? From - 1 : 0);
            var task
                = new Task(() =>
                {
                    List<HcaiTableLineVm> dbItems;
                    try
                    {
                        using (var dbWork = new HcaiDbWork(DbContext))
                        {
                            // A null result or any exception leaves the list as it was.
                            dbItems = dbWork.LoadStatusMap(filter)?.Select(t => new HcaiTableLineVm(null, t)).ToList();
                            if (dbItems == null)
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        return;
                    }

                    // TotalCount is taken before paging, so it counts every loaded row and not
                    // only the current page.
                    var total = dbItems.Count;
                    // Without a column sort, rows are ordered newest Date first, with ties broken
                    // by descending OcfId.
                    var source = IsSorted ? dbItems.OrderBy(SortBy<HcaiTableLineVm>()) : dbItems.OrderByDescending(item => item.Date).ThenByDescending(item => item.OcfId);
                    var pageItems = source.Skip(toSkip).Take(pageSize).ToList();
                    // Only rows on the current page get flagged, and the match uses OcfId alone,
                    // not the OCF type.
                    foreach (var ocfDoc in changedDocItems)
                    {
                        var item = pageItems.FirstOrDefault(v => v.OcfId == ocfDoc.Id);
                        if (item != null)
                        {
                            item.StatusChanged = true;
                        }

                    }

                    try
                    {
                        Dispatcher.BeginInvoke(new Action<List<HcaiTableLineVm>>((items) =>
                        {
                            TotalCount = total;
                            ChangedItems = items;
                            // On the first page From is pinned to 1 whenever there are rows.
                            if (toSkip == 0 && TotalCount > 0)
                            {
                                From = 1;
                            }

                            // For example, with a page size of 25 and 60 rows, the first page
                            // (skip 0, 25 items) gives 25 < 60, so To = 25. The last page (skip
                            // 50, 10 items) gives 60, which is not < 60, so To = TotalCount = 60.
                            To = toSkip + ChangedItems.Count() < TotalCount ? toSkip + pageSize : TotalCount;
                            var newTemplate = ResourceHelper.GetViewModelTemplate(TemplatesResourceDictionary, ViewTemplate);
                            // The template is swapped only when its TemplateSign resource differs,
                            // so an unchanged template keeps its current view.
                            if (ModelTemplate == null || !(ModelTemplate.EqualsByResource(newTemplate, "TemplateSign")))
                            {
                                ModelTemplate = newTemplate;
                            }
                            SetSortedColumns();
                        }), pageItems);
                    }
                    catch (Exception)
                    {
                    }
                });

            task.Start();
            await task;
            return exception;
        }

        /// <summary>
        /// Runs the checks in order: HCAI settings, then validation of the owner window's group.
        /// The window must implement IValidationGroupContainer or the cast throws.
        /// </summary>
        private async void SyncCommand_Executed(object sender, DoWorkEventArgs e)
        {
            if (!CommonData.IsHcaiSettingsCheckWithShow(DbContext))
            {
                return;
            }
            ValidationManager.ValidateAll(((IValidationGroupContainer)OwnerWindow).ValidationGroup);
            if (!NoErrors)
            {
                return;
            }

            // SyncedDocItems is emptied at the start, so a sync that fails or is cancelled leaves
            // no stale FixDocs behind.
            SyncedDocItems.Clear();
            var filter = new OcfFilter
            {
                From = StartDate,
                To = EndDate.AddHours(23),
                OcfType = OcfType,
                ClientId = (int?)Client?.client_id ?? 0
            };

            OcfDocInfo[] docs = null;
            // The wait indicator is shown only when the manager implements IWaitable. Load errors
            // are caught inside the task, so WaitEnd always runs after the await.
            var waitManager = TableOfContentViewModelManager as IWaitable;
            Exception exception = null;
            waitManager?.WaitBegin();
            var task = new Task(() =>
            {
                try
                {
                    using (var dbWork = new HcaiDbWork(DbContext))
                    {
                        var dbItems = dbWork.LoadStatusMap(filter);
                        // DocName examples: type OCF21B with id 57 gives OCF21B-57, and FORM1
                        // stays FORM1. OCF18 with PlanNo 2 gives OCF18-2, while a missing PlanNo,
                        // or one at zero or below, gives OCF18- with nothing after the dash.
                        docs = dbItems?.Select(t => new OcfDocInfo
                        {
                            Id = t.OCFID,
                            OcfType = t.OCFType,
                            OcfStatus = t.OCFStatus,
                            HCAIDocNumber = t.HCAINumber,
                            PatientName = $"{t.last_name} {t.first_name}",
                            DocName = t.OCFType.StartsWith("OCF21") ? $"{t.OCFType}-{t.OCFID}" : t.OCFType.StartsWith("F") ? t.OCFType : $"{t.OCFType }-{(!t.PlanNo.HasValue || t.PlanNo.Value <= 0 ? string.Empty : t.PlanNo.Value.ToString())}"
                        }).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });
            task.Start();
            await task;
            waitManager?.WaitEnd();
            if (exception != null)
            {
                CommonData.ErrorMessage(exception, "LoadStatusMap");
                return;
            }

            // A null status map ends the command silently, with no message and no refresh.
            if (docs == null)
            {
                return;
            }

            // The user confirms before anything is synchronized, and declining leaves both lists
            // untouched.
            if (!CommonData.Confirm($"Found {docs.Length } document(s). Synchronize?", "Synchronize"))
            {
                return;
            }

            // ChangedDocItems is cleared before the dialog runs. If the dialog does not return
            // true, it stays empty while SyncedDocItems still holds every document.
            ChangedDocItems.Clear();
            if (docs.Any())
            {
                SyncedDocItems = docs.ToList();
                var dialog = new BatchSyncProgressDialog(docs, true) { MaximumValue = docs.Length, Owner = OwnerWindow };
                if (dialog.ShowDialog() == true)
                {
                    if (dialog.ChangedDocInfos.Any())
                    {
                        ChangedDocItems = dialog.ChangedDocInfos;
                        ResultInfo = $"{dialog.ChangedDocInfos.Count } document(s) updated";
                    }
                    else
                    {
                        TextInfo = "All statuses up to date";
                    }
                }
            }
            else
            {
                TextInfo = "All statuses up to date";
            }

            // Refresh runs after every completed sync, including when nothing was found, so the
            // list reflects the new state.
            Refresh();
        }

        /// <summary>
        /// e.Argument has to be an HcaiTableLineVm, and anything else is ignored.
        /// </summary>
        private void EditOrPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            var selectedItem = e.Argument as HcaiTableLineVm;
            if (selectedItem == null)
            {
                return;
            }

            var modelWindow = OwnerWindow.CreateSeparateWindow(window =>
            {
                window.MinHeight = 768;
                window.MinWidth = 1024;

                // The preview's queue comes from the row's backend OCFStatus, cast to HcaiStatus.
                var queue = HcaiQueueHelper.GetQueue((HcaiStatus)selectedItem.Backend.OCFStatus);
                // The comparison is case-insensitive through ToUpper. The factory returns null for
                // any type not listed.
                switch (selectedItem.OcfType.ToUpper())
                {
                    case "OCF18":
                        return new PreviewOcf18ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, queue);
                    case "OCF23":
                        return new PreviewOcf23ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, queue);
                    case "FORM1":
                        return new PreviewForm1ViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, queue);
                    case "OCF21B":
                        return new PreviewOcf21bViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, queue);
                    case "OCF21C":
                        return new PreviewOcf21cViewModel(window, TableOfContentViewModelManager, selectedItem.Backend, queue);
                    default:
                        return null;
                }
            });

            modelWindow?.Show();
        }

        public string ViewTemplateAddress => ResourceHelper.ViewTemplateAddress;
        public void RefreshDocumentCounter()
        {
        }

        /// <summary>
        /// RefreshCommand calls this after clearing the sync state, and it simply reloads through
        /// Refresh.
        /// </summary>
        public void RefreshLists()
        {
            Refresh();
        }
    }
}
