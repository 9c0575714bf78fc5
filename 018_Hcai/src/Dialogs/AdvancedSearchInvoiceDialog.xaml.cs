/*
 * Collects invoice search filters in a dialog and returns them as an AdvancedSearchModel. The
 * constructor copies the incoming model into dependency properties and fills the fixed status and
 * type lists. OnRefresh loads the insurer list from the database in the background and applies the
 * saved insurer name on the UI thread once that list exists. GetModel reads the current values
 * back, turning the blank status entry into no status filter. Search sets a true DialogResult
 * before closing, while Cancel only closes.
 */
using Pelterel.HcaiPms.Client.Enums;
using Client.Base.Dialogs.AbstractLayer;
using Hcai.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Veldenia.Models;

namespace Hcai.Dialogs
{
    /// <summary>
    /// Invoice search params
    /// </summary>
    public partial class AdvancedSearchInvoiceDialog : AbstractDialog
    {
        public static readonly DependencyProperty TypesProperty = DependencyProperty.Register(nameof(Types), typeof(ObservableCollection<string>), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty InsurersProperty = DependencyProperty.Register(nameof(Insurers), typeof(ObservableCollection<string>), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty StatusesProperty = DependencyProperty.Register(nameof(Statuses), typeof(IEnumerable<HcaiStatusInfo>), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty DocumentDateProperty = DependencyProperty.Register(nameof(DocumentDate), typeof(DateTime?), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty StatusDateProperty = DependencyProperty.Register(nameof(StatusDate), typeof(DateTime?), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(nameof(Status), typeof(HcaiStatusInfo), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty OcfTypeProperty = DependencyProperty.Register(nameof(OcfType), typeof(string), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty CaseIdProperty = DependencyProperty.Register(nameof(CaseId), typeof(string), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty HcaiNumberProperty = DependencyProperty.Register(nameof(HcaiNumber), typeof(string), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty PatientNameProperty = DependencyProperty.Register(nameof(PatientName), typeof(string), typeof(AdvancedSearchInvoiceDialog));
        public static readonly DependencyProperty MvaInsNameProperty = DependencyProperty.Register(nameof(MvaInsName), typeof(string), typeof(AdvancedSearchInvoiceDialog));

        /// <summary>
        /// Holds the model's insurer name until OnRefresh has filled Insurers, so the selection is
        /// applied after the list it refers to is filled.
        /// </summary>
        private readonly string _mvaInsName;

        public AdvancedSearchInvoiceDialog()
        {
            InitializeComponent();
        }

        public AdvancedSearchInvoiceDialog(AdvancedSearchModel model) : this()
        {
            // Keeps only enum values that appear in HcaiStatusHelper.WorkStatuses, drops the zero
            // value, and sorts by numeric value so the list order does not depend on declaration
            // order.
            var statuses = Enum.GetValues(typeof(HcaiStatus)).OfType<HcaiStatus>()
              .Where(s => HcaiStatusHelper.WorkStatuses.Any(w => w == s) && s != 0).Select(s => new HcaiStatusInfo { Status = s, Name = s.ToName() }).OrderBy(s => (int)s.Status).ToList();
            // A blank first entry lets the user pick no status, and GetModel maps it back to a
            // null Status.
            statuses.Insert(0, new HcaiStatusInfo { Name = "" });
            Statuses = statuses;
            // The leading empty string lets the type filter be cleared.
            Types = new ObservableCollection<string>() { "", "OCF18", "OCF23", "OCF21B", "OCF21C", "FORM1" };
            Insurers = new ObservableCollection<string>();

            DocumentDate = model.DocumentDate;
            StatusDate = model.StatusDate;
            // model.Status must be one of the listed work statuses, because First throws when no
            // entry matches.
            Status = model.Status == null ? null : Statuses.First(s => s.Status == model.Status);
            OcfType = model.OcfType;
            CaseId = model.CaseId;
            HcaiNumber = model.HcaiNumber;
            PatientName = model.PatientName;
            // MvaInsName itself is set only in OnRefresh, after Insurers has been replaced.
            _mvaInsName = model.MvaInsName;

            SaveCommand.Name = "Search";
            DiscardCommand.Name = "Cancel";
            Refresh(null);
        }

        public AdvancedSearchModel GetModel()
        {
            // Status is null when nothing or the blank entry is selected, so only a real work
            // status becomes a filter.
            return new AdvancedSearchModel
            {
                DocumentDate = DocumentDate,
                StatusDate = StatusDate,
                Status = Status == null || Status.Status == 0 ? default(HcaiStatus?) : Status.Status,
                OcfType = OcfType,
                CaseId = CaseId,
                HcaiNumber = HcaiNumber,
                PatientName = PatientName,
                MvaInsName = MvaInsName
            };
        }

        /// <summary>
        /// Returns the exception raised by the insurer query, or null on success, rather than
        /// throwing it to the caller.
        /// </summary>
        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception ex = null;
            // The query runs in its own task so the database call does not block the caller while
            // it waits.
            var l = new Task(() =>
            {
                try
                {
                    // Takes the company names of third parties whose Type contains "MVA", sorted
                    // by name, and adds an empty first entry so the insurer filter can be cleared.
                    var insurers = ((UniversalCPR)DbContext).Third_Party.Where(item => item.Type.Contains("MVA")).Select(item => item.CompanyName).OrderBy(n => n).ToList();
                    insurers.Insert(0, string.Empty);
                    // Dependency properties must be set on the dispatcher thread, so the list is
                    // passed to the UI thread. BeginInvoke only queues the work, so the awaited
                    // task can finish before Insurers is updated.
                    Dispatcher.BeginInvoke(new Action<List<string>>((listArg) =>
                    {
                        Insurers = new ObservableCollection<string>(listArg);
                        MvaInsName = _mvaInsName;
                    }), insurers);
                }
                catch (Exception inner)
                {
                    // Only failures of the query itself are caught here. Errors inside the
                    // dispatched action are not reported through ex.
                    ex = inner;
                }
            });
            l.Start();

            await l;
            return ex;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // A true DialogResult tells the caller to run the search. Discard closes without
            // setting it.
            DialogResult = true;
            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            Close();
        }

        #region Bindings

        public ObservableCollection<string> Types { get => (ObservableCollection<string>)GetValue(TypesProperty); set => SetValue(TypesProperty, value); }
        public ObservableCollection<string> Insurers { get => (ObservableCollection<string>)GetValue(InsurersProperty); set => SetValue(InsurersProperty, value); }
        public IEnumerable<HcaiStatusInfo> Statuses { get => (IEnumerable<HcaiStatusInfo>)GetValue(StatusesProperty); set => SetValue(StatusesProperty, value); }
        public DateTime? DocumentDate { get => (DateTime?)GetValue(DocumentDateProperty); set => SetValue(DocumentDateProperty, value); }
        public DateTime? StatusDate { get => (DateTime?)GetValue(StatusDateProperty); set => SetValue(StatusDateProperty, value); }
        public HcaiStatusInfo Status { get => (HcaiStatusInfo)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }
        public string OcfType { get => (string)GetValue(OcfTypeProperty); set => SetValue(OcfTypeProperty, value); }
        public string CaseId { get => (string)GetValue(CaseIdProperty); set => SetValue(CaseIdProperty, value); }
        public string HcaiNumber { get => (string)GetValue(HcaiNumberProperty); set => SetValue(HcaiNumberProperty, value); }
        public string PatientName { get => (string)GetValue(PatientNameProperty); set => SetValue(PatientNameProperty, value); }
        public string MvaInsName { get => (string)GetValue(MvaInsNameProperty); set => SetValue(MvaInsNameProperty, value); }

        #endregion
    }
}
