/*
 * Wraps a TXTextControl editor in a WPF templated control and adds a layer of custom template
 * fields, data sources and SQL parameters. Custom field wrappers live in FieldsList, keyed by the
 * ID of the document field they sit on. Queries are kept in Queries and parameters in
 * ParametersList, and all three lists are written to an XML file beside each .tx document on save
 * and read back after each document load. Two tree models, FieldItems and ParameterItems, are
 * rebuilt from those lists and from database column titles, and their nodes carry the commands
 * that insert fields or edit data sources. For preview, active clients and the chosen client's
 * cases are read from the database, and BindMergeFields then pushes values into every merge field.
 * Most document work needs OnApplyTemplate and the inner editor's Loaded handler to have run
 * first, because they supply InnerTextControl, the waiting popup and the event hooks.
 */
using Veldenia.Models;
using TextEditorPlus;
using TX_Text_Control_Words;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using SolnoVel.Models;
using CustomTxTextControl.CommandSets.AbstractLayer;
using CustomElements.Commands;
using CustomTxTextControl;
using SolnoVel.Dialogs;
using SolnoVel.Models.AbstractLayer;
using TXTextControl;
using TXTextControl.DocumentServer.Fields;
using TXTextControl.WPF;


namespace SolnoVel
{

    public class PelterelTextControl : Control, ITextControlManager, IListsManager
    {
        #region Constants
        /// <summary>
        /// Name of the first root node in FieldItems. Several methods look the root up by this
        /// exact text, so renaming it here renames it everywhere it is searched.
        /// </summary>
        public const string DatabaseFieldItemName = "Database Fields";
        /// <summary>
        /// Display name of the first child under the database root. The initializer, the idle check
        /// in InitializeRM_Fields and InsertFieldCommand_Executed all match on this text.
        /// </summary>
        public const string PatientFieldItemName = "Patient";
        public const string CaseFieldItemName = "Case";
        public const string BusinessCenterFieldItemName = "Business Center";
        /// <summary>
        /// Name of the second root node, which holds the insertable document controls. It is only
        /// used to build the tree in the constructor.
        /// </summary>
        public const string DocumentControlsFieldItemName = "Document controls";
        /// <summary>
        /// Doubles as the root node name of the parameter tree and as the XML element name that
        /// GenerateXmlDefinition writes. LoadCustomFile reads that element back through the fixed
        /// path /root/Parameters/SqlParameter, so both must stay equal for saved parameters to
        /// reload.
        /// </summary>
        public const string SqlParametersRootItemName = "Parameters";
        /// <summary>
        /// Serves both as the key passed to GetRM_Fields and as the DataSourceName on every Patient
        /// column node. InsertFieldCommand_Executed maps it back to the Patient display name.
        /// </summary>
        public const string PatientObjectName = "v_Client_Summary";
        public const string CaseObjectName = "v_Client_Case_Summary";
        public const string BusinessCenterObjectName = "v_Business_Center_Summary";
        #endregion

        #region Fields
        /// <summary>
        /// Column descriptors for the three fixed tables. InitializeRM_Fields fills them on a
        /// background task and InitializeFieldItems turns them into tree children. The task first
        /// sets each to an empty list, so a failed load leaves empty lists rather than nulls.
        /// </summary>
        private IEnumerable<RM_Fields> clientFields;
        private IEnumerable<RM_Fields> clientCaseFields;
        private IEnumerable<RM_Fields> businessCenterFields;
        /// <summary>
        /// Busy overlay over the inner editor. It is created in InnerTextControlStandart_Loaded, so
        /// DisplayWaitingPopup can only be used after that handler has run.
        /// </summary>
        private Popup waitingPopup;
        /// <summary>
        /// Holds the inner editor instance whose Loaded event was last handled. WPF can raise
        /// Loaded again, for example when the element is re-parented, and comparing against this
        /// field keeps the menu hook, the event subscriptions and the extra toolbars from being
        /// added twice.
        /// </summary>
        private TxTextControlStandard initializedTextControlStandart;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Backing fields for the dependency properties below. All of them are registered in the
        /// static constructor.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty;
        public static readonly DependencyProperty CommandSetProperty;
        public static readonly DependencyProperty FieldItemsProperty;
        public static readonly DependencyProperty ParameterItemsProperty;
        public static readonly DependencyProperty ParameterPresentersProperty;
        public static readonly DependencyProperty ClientListProperty;
        public static readonly DependencyProperty SelectedClientProperty;
        public static readonly DependencyProperty SelectedCaseProperty;
        public static readonly DependencyProperty PreviewTemplateProperty;
        public static readonly DependencyProperty ShowAdditionalElementsProperty;
        #endregion

        #region Properties
        /// <summary>
        /// When true, the sidecar XML is neither loaded after DocumentLoaded nor written on save.
        /// The owner is then expected to manage the field, query and parameter lists itself.
        /// </summary>
        public bool IsExternalManagement { get; set; }
        /// <summary>
        /// Registry of custom field wrappers. Each entry is matched to a document field by ID in
        /// lookups, context menus, binding and the cleanup commands. Entries are added by AddField,
        /// by LoadCustomFile and by the TextFieldCreated handler, and removed by DeleteField and
        /// the TextFieldDeleted handler.
        /// </summary>
        public List<TextEditorPlus.CustomField> FieldsList { get; set; } = new List<TextEditorPlus.CustomField>();
        public List<TextEditorPlus.CustomQuery> Queries { get; set; } = new List<TextEditorPlus.CustomQuery>();
        public List<TextEditorPlus.SqlParameter> ParametersList { get; set; } = new List<TextEditorPlus.SqlParameter>();
        /// <summary>
        /// Set from the template part in OnApplyTemplate and stays null when the template has no
        /// such part.
        /// </summary>
        public CustomTxTextControl.TxTextControlStandard InnerTextControlStandart { get; private set; }
        /// <summary>
        /// Reaches through the wrapper's controller with null-conditional steps, so it yields null
        /// rather than throwing before the template is applied. Most members below dereference it
        /// directly and therefore assume the template is already in place.
        /// </summary>
        public TXTextControl.WPF.TextControl InnerTextControl => InnerTextControlStandart?.HandlingController?.TextControl;

        /// <summary>
        /// Read by RefreshParametersCommand_Executed. Refreshing is allowed only in EditMode.Edit
        /// while ShowAdditionalElements is on.
        /// </summary>
        public EditMode EditMode
        {
            get { return (EditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public TxTextCommandSet CommandSet
        {
            get { return (TxTextCommandSet)GetValue(CommandSetProperty); }
            set { SetValue(CommandSetProperty, value); }
        }

        /// <summary>
        /// Tree of insertable items. The constructor builds its fixed skeleton, and
        /// InitializeFieldItems replaces the children of the database root.
        /// </summary>
        public ObservableCollection<FieldItem> FieldItems
        {
            get { return (ObservableCollection<FieldItem>)GetValue(FieldItemsProperty); }
            set { SetValue(FieldItemsProperty, value); }
        }

        public ObservableCollection<ParameterItem> ParameterItems
        {
            get { return (ObservableCollection<ParameterItem>)GetValue(ParameterItemsProperty); }
            set { SetValue(ParameterItemsProperty, value); }
        }

        /// <summary>
        /// Toolbar view of the parameters. It holds only those flagged DisplayedOnToolbar and is
        /// rebuilt wholesale by InitializeParametersItems.
        /// </summary>
        public IEnumerable<ParameterPresenter> ParameterPresenters
        {
            get { return (IEnumerable<ParameterPresenter>)GetValue(ParameterPresentersProperty); }
            set { SetValue(ParameterPresentersProperty, value); }
        }

        public IEnumerable<ClientInfo> ClientList
        {
            get { return (IEnumerable<ClientInfo>)GetValue(ClientListProperty); }
            set { SetValue(ClientListProperty, value); }
        }

        /// <summary>
        /// Changing this triggers the callback registered in the static constructor. That callback
        /// may clear SelectedCase or reload the client's cases from the database.
        /// </summary>
        public ClientInfo SelectedClient
        {
            get { return (ClientInfo)GetValue(SelectedClientProperty); }
            set { SetValue(SelectedClientProperty, value); }
        }

        public Client_Case SelectedCase
        {
            get { return (Client_Case)GetValue(SelectedCaseProperty); }
            set { SetValue(SelectedCaseProperty, value); }
        }

        /// <summary>
        /// Setting this to true starts a client list reload that ends in BindMergeFields. Setting
        /// it to false switches every merge field back to code or text display.
        /// </summary>
        public bool PreviewTemplate
        {
            get { return (bool)GetValue(PreviewTemplateProperty); }
            set { SetValue(PreviewTemplateProperty, value); }
        }

        /// <summary>
        /// When on, a client change reloads that client's cases, and RefreshParametersCommand
        /// requires preview mode plus Edit mode before it runs.
        /// </summary>
        public bool ShowAdditionalElements
        {
            get { return (bool)GetValue(ShowAdditionalElementsProperty); }
            set { SetValue(ShowAdditionalElementsProperty, value); }
        }

        #region Commands
        /// <summary>
        /// Command objects exposed for binding. Name and Icon are display data, and every handler
        /// except SetSelectedItemCommand's is attached in the instance constructor.
        /// </summary>
        public NamedModelCommand RemoveFormFieldsCommand { get; } = new NamedModelCommand { Name = "Remove all FormFields" };
        public NamedModelCommand RemoveUnattachedCheckboxesCommand { get; } = new NamedModelCommand { Name = "Remove Unattached Checkboxes" };
        public NamedModelCommand SplitDuplicateCheckboxesCommand { get; } = new NamedModelCommand { Name = "Split Duplicate Checkboxes" };
        public IconModelCommand NewDataSourceCommand { get; } = new IconModelCommand { Name = "New DataSource", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/data_add.png", UriKind.Relative)) };
        public IconModelCommand DataSourcePropertiesCommand { get; } = new IconModelCommand { Name = "DataSource Properties", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/data_information.png", UriKind.Relative)) };
        public IconModelCommand DeleteDataSourceCommand { get; } = new IconModelCommand { Name = "Delete DataSource", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/data_delete.png", UriKind.Relative)) };
        public IconModelCommand NewSqlParameterCommand { get; } = new IconModelCommand { Name = "New Sql Parameter", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/src/select_recipients.png", UriKind.Relative)) };
        public IconModelCommand SqlParameterPropertiesCommand { get; } = new IconModelCommand { Name = "Sql Parameter Properties", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/data_information.png", UriKind.Relative)) };
        public IconModelCommand DeleteSqlParameterCommand { get; } = new IconModelCommand { Name = "Delete Sql Parameter", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/data_delete.png", UriKind.Relative)) };

        public NamedModelCommand RefreshPreviewCommand { get; private set; } = new NamedModelCommand { Name = "Refresh" };
        public ModelCommand RefreshParametersCommand { get; } = new ModelCommand();

        /// <summary>
        /// Has no handler attached here. SetSelectedTreeItem executes it with the tree node to
        /// select, so whoever binds to it performs the actual selection.
        /// </summary>
        public ModelCommand SetSelectedItemCommand { get; } = new ModelCommand();

        public ModelCommand InsertFieldCommand { get; } = new ModelCommand();
        public ModelCommand InsertRecordSelectorCommand { get; } = new ModelCommand();
        public ModelCommand InsertDropdownListCommand { get; } = new ModelCommand();
        public ModelCommand InsertCustomListCommand { get; } = new ModelCommand();
        public ModelCommand InsertCustomControlCommand { get; } = new ModelCommand();
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Registers the dependency properties and points DefaultStyleKey at this type. That makes
        /// WPF use the theme style for PelterelTextControl, whose template must supply
        /// PART_TextControlStandart and the toolbar resources read later.
        /// </summary>
        static PelterelTextControl()
        {
            EditModeProperty = DependencyProperty.Register("EditMode", typeof(EditMode), typeof(PelterelTextControl), null);
            CommandSetProperty = DependencyProperty.Register("CommandSet", typeof(TxTextCommandSet), typeof(PelterelTextControl), null);
            FieldItemsProperty = DependencyProperty.Register("FieldItems", typeof(ObservableCollection<FieldItem>), typeof(PelterelTextControl), null);
            ParameterItemsProperty = DependencyProperty.Register("ParameterItems", typeof(ObservableCollection<ParameterItem>), typeof(PelterelTextControl), null);
            ParameterPresentersProperty = DependencyProperty.Register("ParameterPresenters", typeof(IEnumerable<ParameterPresenter>), typeof(PelterelTextControl), null);
            ClientListProperty = DependencyProperty.Register("ClientList", typeof(IEnumerable<ClientInfo>), typeof(PelterelTextControl), null);
            // Callback on SelectedClient changes. A null or non-ClientInfo value clears
            // SelectedCase. With ShowAdditionalElements on, SetSelectedCase then reloads the cases
            // and tries to keep the current CaseID, falling back to the first case. The callback
            // casts d without a null check, which is valid because only this type registers the
            // property.
            SelectedClientProperty = DependencyProperty.Register("SelectedClient", typeof(ClientInfo), typeof(PelterelTextControl), new PropertyMetadata((d, e) => { var o = d as PelterelTextControl; if (!(e.NewValue is ClientInfo)) { o.SelectedCase = null; } if (o.ShowAdditionalElements) { o.SetSelectedCase(o.SelectedCase?.CaseID); } }));
            SelectedCaseProperty = DependencyProperty.Register("SelectedCase", typeof(Client_Case), typeof(PelterelTextControl), null);
            PreviewTemplateProperty = DependencyProperty.Register("PreviewTemplate", typeof(bool), typeof(PelterelTextControl), new PropertyMetadata((d, e) =>
            {
                var o = d as PelterelTextControl;
                // OfType is lazy, so the TxDbText wrappers are read from FieldsList only when the
                // false branch enumerates them.
                var coll = o.FieldsList.OfType<TxDbText>();
                if ((bool)e.NewValue == true)
                {
                    // GetClientList(false, true) does not preselect a case, but it does run
                    // BindMergeFields once the list arrives, which fills the merge fields with
                    // data.
                    o.GetClientList(false, true);
                }
                else
                {
                    foreach (TxDbText field in coll)
                    {
                        // The global field display mode decides, field by field, whether each
                        // merge field reverts to showing its code or its text.
                        if (o.InnerTextControlStandart.HandlingController.Mailings.FieldMode == Mailings.FieldDisplayMode.FieldCodes)
                            Mailings.ShowFieldCodes(field.DatabaseField.ApplicationField);
                        else
                            Mailings.ShowFieldText(field.DatabaseField.ApplicationField);
                    }
                }
            }));
            ShowAdditionalElementsProperty = DependencyProperty.Register("ShowAdditionalElements", typeof(bool), typeof(PelterelTextControl), null);

            // Without this override the control would use the base Control style and have no
            // template, so OnApplyTemplate would find no editor part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PelterelTextControl), new FrameworkPropertyMetadata(typeof(PelterelTextControl)));
        }

        /// <summary>
        /// Attaches the command handlers, builds the fixed skeletons of both trees and starts
        /// loading the database column lists. The trees exist before any template is applied, so
        /// bindings have data straight away.
        /// </summary>
        public PelterelTextControl()
        {
            // Each handler receives the command's DoWorkEventArgs. Insert handlers read the
            // clicked tree node from e.Argument.
            RefreshParametersCommand.Executed += RefreshParametersCommand_Executed;
            InsertFieldCommand.Executed += InsertFieldCommand_Executed;
            InsertRecordSelectorCommand.Executed += InsertRecordSelectorCommand_Executed;
            InsertDropdownListCommand.Executed += InsertDropdownListCommand_Executed;
            InsertCustomListCommand.Executed += InsertCustomListCommand_Executed;
            InsertCustomControlCommand.Executed += InsertCustomControlCommand_Executed;
            this.RemoveFormFieldsCommand.Executed += RemoveFormFieldsCommand_Executed;
            this.SplitDuplicateCheckboxesCommand.Executed += SplitDuplicateCheckboxesCommand_Executed;
            this.RemoveUnattachedCheckboxesCommand.Executed += RemoveUnattachedCheckboxesCommand_Executed;
            this.NewDataSourceCommand.Executed += NewDataSourceCommand_Executed;
            this.DataSourcePropertiesCommand.Executed += DataSourcePropertiesCommand_Executed;
            this.DeleteDataSourceCommand.Executed += DeleteDataSourceCommand_Executed;
            this.NewSqlParameterCommand.Executed += NewSqlParameterCommand_Executed;
            this.SqlParameterPropertiesCommand.Executed += SqlParameterPropertiesCommand_Executed;
            this.DeleteSqlParameterCommand.Executed += DeleteSqlParameterCommand_Executed;
            this.RefreshPreviewCommand.Executed += RefreshPreviewCommand_Executed;

            // The database root's first three children must stay Patient, Case and Business Center
            // in this order. InitializeFieldItems treats every child from index 3 onward as a
            // custom query node, and it drops those before re-adding them.
            FieldItems = new ObservableCollection<FieldItem>
            {
                new FieldItem
                {
                    // Patient, Case and Business Center start with no children of their own. The
                    // idle check in InitializeRM_Fields uses that empty state to know the columns
                    // have not been put in yet.
                    Name = DatabaseFieldItemName,
                    Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/data.png", UriKind.Relative)),
                    IsExpanded = true,
                    FieldItems = new ObservableCollection<FieldItem>
                    {
                        new FieldItem { Name = PatientFieldItemName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/table_sql.png", UriKind.Relative)) },
                        new FieldItem { Name = CaseFieldItemName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/table_sql.png", UriKind.Relative)) },
                        new FieldItem { Name = BusinessCenterFieldItemName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/table_sql.png", UriKind.Relative)) }
                    }
                },
                new FieldItem
                {
                    Name = DocumentControlsFieldItemName,
                    Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/exec.png", UriKind.Relative)),
                    IsExpanded = true,
                    FieldItems = new ObservableCollection<FieldItem>
                    {
                        new FieldItem
                        {
                            // DataSourceName on the child nodes below is the key that
                            // InsertDropdownListCommand_Executed passes to
                            // Common.LoadListFromDataBase. The last entry, CustomCombobox, routes
                            // to InsertCustomListCommand instead, and the context menu later uses
                            // the same text to offer Edit Items.
                            Name = "Dropdown List",
                            Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)),
                            IsExpanded = true,
                            FieldItems = new ObservableCollection<FieldItem>
                            {
                                new FieldItem { Name = "Injury Codes", DataSourceName = "InjuryCodes", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "Canada's Provinces", DataSourceName = "Province", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "Cities", DataSourceName = "City", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "Activities", DataSourceName = "Activity", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "Products", DataSourceName = "Product", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "Resources", DataSourceName = "Resources", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertDropdownListCommand },
                                new FieldItem { Name = "* Custom List *", DataSourceName = "CustomCombobox", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/combobox.png", UriKind.Relative)), Command = InsertCustomListCommand }
                            }
                        },
                        new FieldItem { Name = "Checkbox", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/checkbox.png", UriKind.Relative)), Command = InsertCustomControlCommand },
                        new FieldItem { Name = "DatePicker", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/datel.png", UriKind.Relative)), Command = InsertCustomControlCommand },
                        new FieldItem { Name = "Today Date", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/datel.png", UriKind.Relative)), Command = InsertCustomControlCommand },
                        new FieldItem { Name = "Signature", Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/image.png", UriKind.Relative)), Command = InsertCustomControlCommand }
                    }
                }
            };

            // The parameter tree has a single root whose child collection starts empty.
            // InitializeParametersItems fills it from ParametersList after a custom file is loaded
            // or a parameter is added, edited or removed.
            ParameterItems = new ObservableCollection<ParameterItem>
            {
                new ParameterItem
                {
                    Name = SqlParametersRootItemName,
                    Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/src/special.png", UriKind.Relative)),
                    ParameterItems = new ObservableCollection<ParameterItem>(),
                    IsExpanded = true
                }
            };

            // The returned task is not awaited, so the constructor finishes while the column lists
            // are still loading on a pool thread. The tree is filled later, through the
            // dispatcher, from that task's finally block.
            InitializeRM_Fields();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Fetches the editor part from the applied template and waits for its Loaded event before
        /// doing any initialization. Only at that point are HandlingController and the inner
        /// TextControl usable.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            InnerTextControlStandart = GetTemplateChild("PART_TextControlStandart") as TxTextControlStandard;
            // A template without this part leaves InnerTextControlStandart null. No Loaded hook is
            // attached then, and the document operations below would fail on the null editor.
            if (InnerTextControlStandart != null)
            {
                InnerTextControlStandart.Loaded += InnerTextControlStandart_Loaded;
            }
        }


        /// <summary>
        /// Forwards to the editor controller and returns its result unchanged. It requires the
        /// template to be applied.
        /// </summary>
        public bool AddUser(UserInfo userInfo)
        {
            return InnerTextControlStandart.HandlingController.AddUser(userInfo);
        }

        public int AddUsers(IEnumerable<UserInfo> userInfos)
        {
            return InnerTextControlStandart.HandlingController.AddUsers(userInfos);
        }

        #region ItemInitialization
        /// <summary>
        /// Rebuilds the parameter tree children and the toolbar presenters from ParametersList. It
        /// replaces whole collections instead of editing them. If the root node is missing, neither
        /// is touched.
        /// </summary>
        public void InitializeParametersItems()
        {
            var rootItem = ParameterItems.FirstOrDefault(item => item.Name == SqlParametersRootItemName);
            if (rootItem == null)
                return;

            // Every parameter becomes a focusable node named after it. Only names are copied, so
            // later edits to a parameter show only after this method runs again.
            var paramItems = ParametersList.Select(item => new ParameterItem { Name = item.Name, Focusable = true, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/src/special.png", UriKind.Relative)) }).ToList();


            rootItem.ParameterItems = new ObservableCollection<ParameterItem>(paramItems);


            // Only parameters with DisplayedOnToolbar get a presenter. With three parameters of
            // which one is flagged, the toolbar receives a single presenter.
            ParameterPresenters = ParametersList
                .Where(item => item.DisplayedOnToolbar)
                .Select(item => new ParameterPresenter(item))
                .ToList();
        }


        /// <summary>
        /// Refreshes the database branch of the tree. It replaces the column children of the three
        /// fixed tables and then swaps every query node for freshly built ones. It reads
        /// clientFields, clientCaseFields, businessCenterFields and Queries, so callers defer it
        /// with the dispatcher until those are filled.
        /// </summary>
        private void InitializeFieldItems()
        {

            var rootItem = FieldItems.FirstOrDefault(item => item.Name == DatabaseFieldItemName);
            if (rootItem == null)
                return;

            // Each table's columns become insert nodes whose DataSourceName is the matching view
            // constant. InsertFieldCommand_Executed maps that constant back to a readable prefix.
            var patientItem = rootItem.FieldItems?.FirstOrDefault(item => item.Name == PatientFieldItemName);
            if (patientItem != null)
                patientItem.FieldItems = new ObservableCollection<FieldItem>(clientFields.Select(item => new FieldItem { Name = item.Title, DataSourceName = PatientObjectName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/a.png", UriKind.Relative)), Command = InsertFieldCommand }));

            var caseItem = rootItem.FieldItems?.FirstOrDefault(item => item.Name == CaseFieldItemName);
            if (caseItem != null)
                caseItem.FieldItems = new ObservableCollection<FieldItem>(clientCaseFields.Select(item => new FieldItem { Name = item.Title, DataSourceName = CaseObjectName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/a.png", UriKind.Relative)), Command = InsertFieldCommand }));

            var businessCenterItem = rootItem.FieldItems?.FirstOrDefault(item => item.Name == BusinessCenterFieldItemName);
            if (businessCenterItem != null)
                businessCenterItem.FieldItems = new ObservableCollection<FieldItem>(businessCenterFields.Select(item => new FieldItem { Name = item.Title, DataSourceName = BusinessCenterObjectName, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/a.png", UriKind.Relative)), Command = InsertFieldCommand }));

            // Trims the root down to the three fixed table nodes. With Patient, Case, Business
            // Center, QueryA and QueryB present, indices 3 and 4 are removed until three remain,
            // and then one node per current query is appended.
            while (rootItem.FieldItems.Count() > 3)
            {
                rootItem.FieldItems.RemoveAt(3);
            }

            foreach (var item in QueriesToFieldItems(Queries))
                rootItem.FieldItems.Add(item);

        }


        /// <summary>
        /// Builds one tree node per custom query, with a child for the optional record selector
        /// followed by one child per result column. A null input gives an empty list. An exception
        /// stops the loop, shows an error and returns the nodes built so far.
        /// </summary>
        private IEnumerable<FieldItem> QueriesToFieldItems(IEnumerable<TextEditorPlus.CustomQuery> queries)
        {
            var result = new List<FieldItem>();
            if (queries == null)
                return result;

            try
            {
                // One database connection is opened around the whole loop. A failure here skips
                // every query, and the method returns an empty list.
                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    foreach (TextEditorPlus.CustomQuery query in queries)
                    {
                        // The query node itself is focusable so it can be selected for the data
                        // source commands, but it has no insert command.
                        FieldItem item = new FieldItem { Name = query.Name, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/table_sql_create.png", UriKind.Relative)), Focusable = true };


                        TextEditorPlus.CustomQuery customQuery = query;

                        // The SQL parameters are taken from the query text. An empty result is
                        // turned into null before the column list is requested, so
                        // LoadColumnListFromCustomQuery receives null rather than an empty
                        // sequence.
                        IEnumerable<TextEditorPlus.SqlParameter> textParameters = TextEditorPlus.Common.LoadSqlParametersFromQueryText(this, customQuery.QueryText);
                        if (!textParameters.Any())
                            textParameters = null;

                        IEnumerable<string> fieldList = Common.LoadColumnListFromCustomQuery(this, customQuery.QueryText, textParameters, true);

                        List<FieldItem> fieldItems = new List<FieldItem>();
                        // A record selector, when defined, becomes the first child and is labelled
                        // with its default text. Its DataSourceName is the query name, which
                        // InsertRecordSelectorCommand_Executed uses to find the query.
                        if (query.RecordSelector != null)
                        {
                            fieldItems.Add(new FieldItem
                            {
                                Name = query.RecordSelector.DefaultText,
                                DataSourceName = query.Name,
                                Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/Resources/combobox.png", UriKind.Relative)),
                                Command = InsertRecordSelectorCommand
                            });
                        }
                        // Column children also carry the query name as DataSourceName.
                        // InsertFieldCommand_Executed then prefixes the new field name with the
                        // query name rather than a table label.
                        fieldItems.AddRange(fieldList.Select(item => new FieldItem { Name = item, DataSourceName = query.Name, Icon = new BitmapImage(new Uri("/SolnoVel;component/Resources/Images/TreeViewImages/a.png", UriKind.Relative)), Command = InsertFieldCommand }));

                        item.FieldItems = new ObservableCollection<FieldItem>(fieldItems);
                        result.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ShowError(ex.ExtendedEfMessage(), "Error getting field items");
            }
            return result;
        }


        /// <summary>
        /// Loads the column titles of the three summary views on a thread pool task. Titles that
        /// are empty after trimming are dropped. The tree refresh is posted back to the UI thread,
        /// because the tree collections are bound there.
        /// </summary>
        async Task InitializeRM_Fields()
        {
            var t = new Task(
                 () =>
                {
                    {
                        // Resetting to empty lists first means a failed query leaves usable empty
                        // sequences. InitializeFieldItems can then still build the tree without
                        // null checks.
                        clientFields = new List<RM_Fields>();
                        clientCaseFields = new List<RM_Fields>();
                        businessCenterFields = new List<RM_Fields>();
                        try
                        {
                            using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                            {
                                // Titles made only of spaces count as empty after Trim and are
                                // skipped. Title itself must be non-null, or Trim throws and the
                                // catch shows the error dialog.
                                clientFields = dbContext.GetRM_Fields(PatientObjectName).Where(item => !string.IsNullOrEmpty(item.Title.Trim())).ToList();
                                clientCaseFields = dbContext.GetRM_Fields(CaseObjectName).Where(item => !string.IsNullOrEmpty(item.Title.Trim())).ToList();
                                businessCenterFields = dbContext.GetRM_Fields(BusinessCenterObjectName).Where(item => !string.IsNullOrEmpty(item.Title.Trim())).ToList();
                            }
                            // The finally block still runs after this return, so the tree refresh
                            // is scheduled both on success and on failure.
                            return;
                        }
                        catch (Exception ex)
                        {
                            Common.ShowError(ex.ExtendedEfMessage(), "Db fields initialization error");
                        }
                        finally
                        {
                            // The refresh runs at ApplicationIdle on the UI thread. It calls
                            // InitializeFieldItems only while the Patient node still has no child
                            // collection, and skips when an earlier call has already filled it.
                            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                            {
                                FieldItem rootItem = FieldItems.FirstOrDefault(item => item.Name == DatabaseFieldItemName);
                                if (rootItem == null)
                                    return;

                                var patientItem = rootItem.FieldItems?.FirstOrDefault(item => item.Name == PatientFieldItemName);
                                if (patientItem != null && patientItem.FieldItems == null)
                                    InitializeFieldItems();
                            }));
                        }
                    }
                });
            t.Start();

            await t;
        }


        #region GetClientList

        /// <summary>
        /// Reloads the active clients in the background and then, on the UI thread, restores the
        /// previous client and optionally the previous case, publishes the list and optionally
        /// binds merge fields. The returned exception is the load error or null. The posted UI work
        /// is not awaited, so it may still be pending when the method returns.
        /// </summary>
        async Task<Exception> GetClientList(bool withSetSelectedCase, bool withBindMergeFields)
        {
            Exception error = null;
            // The current selection is read before the task starts, because dependency properties
            // can only be read on the control's own thread. With no client selected the id becomes
            // 0, which normally makes the code fall back to the first client.
            double oldClientId = SelectedClient?.client_id ?? 0;
            string oldCaseId = SelectedCase?.CaseID;

            var t = new Task(
                () =>
                {
                    var clientList = new List<ClientInfo>();
                    try
                    {
                        using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                        {
                            // Only rows with active_client equal to 1 are taken, sorted by first
                            // name and then last name. Each is copied into a ClientInfo carrying
                            // only the listed columns.
                            clientList = dbContext.Clients
                                .Where(item => item.active_client == 1)
                                .OrderBy(item => item.first_name)
                                .ThenBy(item => item.last_name)
                                .Select(item => new ClientInfo
                                {
                                    client_id = item.client_id,
                                    first_name = item.first_name,
                                    last_name = item.last_name,
                                    middle_name = item.middle_name,
                                    gender = item.gender,
                                    DOB = item.DOB
                                }).ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.ShowError(ex.ExtendedEfMessage(), "Error loading client list");
                        error = ex;
                    }

                    // Keeps the previous client when it is still in the list, otherwise takes the
                    // first. If client 42 was selected but is no longer active, the first client
                    // alphabetically is chosen. An empty list gives null.
                    var selectedClient = clientList.FirstOrDefault(item => item.client_id == oldClientId) ?? clientList.FirstOrDefault();


                    // After a load error no UI state is touched, so the old ClientList and
                    // selection stay as they were.
                    if (error == null)
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // SelectedClient is set before the case and the list. Its change
                            // callback may already reload cases, and SetSelectedCase(oldCaseId)
                            // then reselects the earlier case over whatever the callback chose.
                            SelectedClient = selectedClient;
                            if (withSetSelectedCase == true)
                                SetSelectedCase(oldCaseId);
                            ClientList = clientList;
                            if (withBindMergeFields == true)
                                BindMergeFields(true, true);
                        }));
                });
            t.Start();
            await t;

            return error;

        }
        #endregion

        #region SetSelectedCase
        /// <summary>
        /// Reloads the selected client's cases into SelectedClient.Client_Case. It then selects the
        /// case whose CaseID equals oldCaseId, or else the first case, which is null when the
        /// client has none. It does nothing when no client is selected.
        /// </summary>
        private void SetSelectedCase(string oldCaseId)
        {
            if (SelectedClient == null)
                return;
            try
            {
                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    // The cases are stored on the ClientInfo object itself, so the case picker can
                    // bind through SelectedClient.
                    SelectedClient.Client_Case = dbContext.Client_Case.Where(item => item.client_id == SelectedClient.client_id).ToHashSet();
                }

            }
            catch (Exception ex)
            {
                Common.ShowError(ex.ExtendedEfMessage(), "Error loading Case list");
            }
            SelectedCase = SelectedClient.Client_Case.FirstOrDefault(item => item.CaseID == oldCaseId)
                ?? SelectedClient.Client_Case.FirstOrDefault();
        }
        #endregion

        #region DisplayWaitingPopup
        /// <summary>
        /// Opens the busy overlay and disables the editor, or closes it, re-enables the editor and
        /// gives it focus again. The popup is built in InnerTextControlStandart_Loaded, so this
        /// requires that handler to have run.
        /// </summary>
        private void DisplayWaitingPopup(bool display)
        {
            if (display)
            {
                InnerTextControl.IsEnabled = false;
                waitingPopup.IsOpen = true;
            }
            else
            {
                waitingPopup.IsOpen = false;
                InnerTextControl.IsEnabled = true;
                InnerTextControl.Focus();
            }

        }
        #endregion

        #region GetAllFields
        /// <summary>
        /// Collects fields of type T from every formatted text part, which includes the main text
        /// and any text parts such as headers or footers. It returns an empty list when the editor
        /// is not there yet.
        /// </summary>
        public IEnumerable<T> GetAllFields<T>() where T : TextField
        {
            var result = new List<T>();
            if (InnerTextControl == null)
                return result;

            TextFieldType fieldType = TextFieldType.All;
            string name = typeof(T).Name;
            // Maps T's simple name to the matching TextFieldType filter. Any other name keeps All,
            // and OfType<T> then narrows the result. For example, T = ApplicationField asks each
            // part only for application fields.
            switch (name)
            {
                case "TextField": fieldType = TextFieldType.TextField; break;
                case "ApplicationField": fieldType = TextFieldType.ApplicationField; break;
                case "DocumentLink": fieldType = TextFieldType.DocumentLink; break;
                case "HypertextLink": fieldType = TextFieldType.HypertextLink; break;
                case "PageNumberField": fieldType = TextFieldType.PageNumberField; break;
            }


            // Text parts that do not implement IFormattedText are skipped, and a part that returns
            // a null collection adds nothing.
            foreach (IFormattedText tp in InnerTextControl.TextParts.OfType<IFormattedText>())
            {
                TextFieldCollection fields = tp.GetTextFields(fieldType);
                if (fields != null)
                    result.AddRange(fields.OfType<T>());
            }

            return result;
        }
        #endregion

        #region AddTextField
        /// <summary>
        /// Adds the field to the text part that TextParts.GetItem() returns. It reports a failure
        /// as the returned exception instead of throwing, and returns null on success.
        /// </summary>
        public Exception AddTextField(TextField textField)
        {
            try
            {
                (InnerTextControl.TextParts.GetItem() as IFormattedText).TextFields.Add(textField);
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
        #endregion

        #region RemoveTextField
        /// <summary>
        /// Removes the field from whichever formatted part holds a field with the same ID, or from
        /// the main text fields when no part matches. It marks the document dirty and returns any
        /// exception instead of throwing.
        /// </summary>
        public Exception RemoveTextField(TextField textField)
        {
            try
            {
                IFormattedText tp = InnerTextControl.TextParts.OfType<IFormattedText>().FirstOrDefault(item => item.TextFields.OfType<TextField>().Any(fieldItem => fieldItem.ID == textField.ID));
                if (tp == null)
                    InnerTextControl.TextFields.Remove(textField);
                else
                    tp.TextFields.Remove(textField);
                InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
        #endregion

        #region AddApplicationField
        /// <summary>
        /// When GetItem() gives no formatted text part, the field goes into the main editor's
        /// application fields instead. Errors come back as the returned value.
        /// </summary>
        public Exception AddApplicationField(ApplicationField applicationField)
        {
            try
            {
                var tp = InnerTextControl.TextParts.GetItem() as IFormattedText;
                if (tp == null)
                    InnerTextControl.ApplicationFields.Add(applicationField);
                else
                    tp.ApplicationFields.Add(applicationField);
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
        #endregion

        #region RemoveApplicationField
        /// <summary>
        /// Matches on ID across all formatted parts and falls back to the main collection when none
        /// holds it. Removing a field always marks the document dirty.
        /// </summary>
        public Exception RemoveApplicationField(ApplicationField applicationField)
        {
            try
            {
                IFormattedText tp = InnerTextControl.TextParts.OfType<IFormattedText>().FirstOrDefault(item => item.ApplicationFields.OfType<ApplicationField>().Any(fieldItem => fieldItem.ID == applicationField.ID));
                if (tp == null)
                    InnerTextControl.ApplicationFields.Remove(applicationField);
                else
                    tp.ApplicationFields.Remove(applicationField);
                InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
        #endregion

        #region GerImage
        /// <summary>
        /// Returns null when no formatted text part holds an image with this ID. Otherwise it
        /// returns the image taken from that part's own collection.
        /// </summary>
        public TXTextControl.Image GetImage(int imageId)
        {
            IFormattedText tp = InnerTextControl.TextParts.OfType<IFormattedText>().FirstOrDefault(item => item.Images.OfType<TXTextControl.Image>().Any(imageItem => imageItem.ID == imageId));

            if (tp == null)
                return null;

            return tp.Images.GetItem(imageId);
        }
        #endregion

        #region AddImage
        /// <summary>
        /// Adds the image to the part from TextParts.GetItem(), at the given point and with the
        /// given insertion mode. Errors are returned rather than thrown.
        /// </summary>
        public Exception AddImage(TXTextControl.Image image, System.Drawing.Point point, ImageInsertionMode insertionMode)
        {
            try
            {
                (InnerTextControl.TextParts.GetItem() as IFormattedText).Images.Add(image, point, insertionMode);
            }
            catch (Exception ex)
            {
                return ex;
            }

            return null;
        }
        #endregion

        #region RemoveImage

        /// <summary>
        /// An image no part holds is treated as already removed and gives null. Only a failure
        /// during removal returns an exception.
        /// </summary>
        public Exception RemoveImage(TXTextControl.Image image)
        {
            try
            {
                IFormattedText tp = InnerTextControl.TextParts.OfType<IFormattedText>().FirstOrDefault(item => item.Images.OfType<TXTextControl.Image>().Any(imageItem => imageItem.ID == image.ID));

                if (tp == null)
                    return null;

                tp.Images.Remove(image);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        #endregion
        #region PixelToStandardWPF
        /// <summary>
        /// Uses MeasureConverter in inch units and the en-CA culture to convert the value back. The
        /// result is returned only when the converter produced an int. Any other result type gives
        /// 0.
        /// </summary>
        public static int PixelsToStandardWPF(int pixels)
        {
            object res = new MeasureConverter { Unit = MeasuringUnit.Inch }.ConvertBack(Convert.ToDouble(pixels), typeof(double), string.Empty, new System.Globalization.CultureInfo("en-CA"));
            if (res is int)
                return (int)res;
            return 0;
        }
        #endregion


        #endregion

        #region ForIListsManager
        /// <summary>
        /// Explicit IListsManager members expose the control's own lists to the dialogs and field
        /// wrappers that receive this instance.
        /// </summary>
        IEnumerable<TextEditorPlus.CustomQuery> IListsManager.CustomQueries
        {
            get { return Queries; }
        }

        IEnumerable<TextEditorPlus.SqlParameter> IListsManager.SqlParameters
        {
            get { return ParametersList; }
        }

        TextEditorPlus.TxRecordSelector IListsManager.GetTxRecordSelector(string dataSourceName)
        {
            // Returns the first record selector wrapper for the given query name, or null.
            // InsertRecordSelectorCommand_Executed keeps at most one such selector per data
            // source.
            return FieldsList.OfType<TextEditorPlus.TxRecordSelector>().FirstOrDefault(item => item.DataSourceName == dataSourceName);
        }
        IEnumerable<TextEditorPlus.TxDbText> IListsManager.GetDbFields(string dataSourceName)
        {
            // The list is materialized so that callers can delete the returned fields, which
            // removes them from FieldsList, while iterating over it.
            return FieldsList.OfType<TextEditorPlus.TxDbText>().Where(item => item.DataSourceName == dataSourceName).ToList();
        }

        IEnumerable<TxComboBox> IListsManager.GetDependentCustomLists(string parameterName)
        {
            // A combo box is dependent when its query text names the parameter with an @ prefix.
            // Parameter ClientId matches @ClientId, and combo boxes without query text never
            // match.
            return FieldsList.OfType<TxComboBox>().Where(item => !string.IsNullOrEmpty(item.QueryText) && TextEditorPlus.Common.LoadParameterNamesFromQueryText(item.QueryText).Any(itemName => itemName == "@" + parameterName)).ToList();
        }
        #endregion

        #region ForITextControlManager
        /// <summary>
        /// Loads a client by numeric id and a case by id, and replaces SelectedClient and
        /// SelectedCase with them. An unknown client leaves both unchanged and still returns null.
        /// Database errors are returned, not shown.
        /// </summary>
        public Exception SetClientInfo(long clientId, string caseId)
        {
            try
            {
                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                    // The id is converted to double because Clients.Find is called with client_id
                    // as a double key, the same type GetClientList compares against.
                    Client client = dbContext.Clients.Find((double)clientId);
                    if (client != null)
                    {
                        // The new SelectedClient fires its change callback before SelectedCase is
                        // assigned below. This line therefore wins over any case the callback
                        // picked.
                        SelectedClient = new ClientInfo()
                        {
                            client_id = client.client_id,
                            first_name = client.first_name,
                            last_name = client.last_name,
                            middle_name = client.middle_name,
                            gender = client.gender,
                            DOB = client.DOB,
                            Client_Case = client.Client_Case
                        };

                        SelectedCase = dbContext.Client_Case.Find(caseId);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        #region GenerateXmlDefinition
        /// <summary>
        /// Produces the sidecar XML: a root element with Queries, Fields and Parameters sections,
        /// each item writing its own element. The section names must match the paths LoadCustomFile
        /// queries, or saved data will not reload.
        /// </summary>
        public XmlDocument GenerateXmlDefinition()
        {
            var xmlDoc = new XmlDocument();

            var rootElement = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(rootElement);


            var queriesElement = xmlDoc.CreateElement("Queries");
            rootElement.AppendChild(queriesElement);
            foreach (TextEditorPlus.CustomQuery customQuery in Queries)
            {
                customQuery.AddXmlElement(xmlDoc, queriesElement);
            }

            var fieldsElement = xmlDoc.CreateElement("Fields");
            rootElement.AppendChild(fieldsElement);
            foreach (TextEditorPlus.CustomField customField in FieldsList)
            {
                customField.AddXmlElement(xmlDoc, fieldsElement);
            }

            var parametersElement = xmlDoc.CreateElement(SqlParametersRootItemName);
            rootElement.AppendChild(parametersElement);
            foreach (TextEditorPlus.SqlParameter parameter in ParametersList)
            {
                parameter.AddXmlElement(xmlDoc, parametersElement);
            }

            return xmlDoc;
        }
        #endregion

        #region AddField
        /// <summary>
        /// Registers a custom field only when its underlying document field is really in the main
        /// editor. Merge fields are checked among ApplicationFields and all others among
        /// TextFields, always by ID. It returns false and registers nothing when the field is
        /// missing.
        /// </summary>
        public bool AddField(TextEditorPlus.CustomField customField)
        {
            // Plain custom fields carry TextField directly. Merge fields carry their
            // ApplicationField through a FieldAdapter, and a wrapper that has neither cannot be
            // registered.
            TextField textField = customField.TextField ?? (customField.DatabaseField as FieldAdapter)?.ApplicationField;
            if (textField == null)
                return false;

            if (customField.FieldType == CustomFieldType.DbText)
            {
                if (!InnerTextControl.ApplicationFields.OfType<ApplicationField>().Any(item => item.ID == textField.ID))
                    return false;
            }
            else if (!InnerTextControl.TextFields.OfType<TextField>().Any(item => item.ID == textField.ID))
                return false;

            FieldsList.Add(customField);
            return true;
        }
        #endregion

        #region DeleteField
        /// <summary>
        /// Unregisters the wrapper first, even when it has no document field, and then removes that
        /// field with the routine for its kind. It returns true only when the document removal
        /// reported no exception.
        /// </summary>
        public bool DeleteField(TextEditorPlus.CustomField customField)
        {
            FieldsList.Remove(customField);

            TextField textField = customField.TextField ?? (customField.DatabaseField as FieldAdapter)?.ApplicationField;
            if (textField == null)
                return false;

            if (textField is ApplicationField)
            {
                return RemoveApplicationField(textField as ApplicationField) == null;
            }
            else
            {
                return RemoveTextField(textField) == null;
            }
        }
        #endregion

        #region GetCustomFileName
        /// <summary>
        /// Derives the sidecar name from the open document. A document letter.tx in folder Docs
        /// gives Docs\letter_custom.xml. Any other extension, including .TX in upper case, gives
        /// null.
        /// </summary>
        public string GetCustomFileName()
        {
            string path = InnerTextControlStandart.HandlingController.FileHandler.DocumentFileName;
            if (Path.GetExtension(path) == ".tx")
            {
                return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_custom.xml");
            }
            return null;
        }
        #endregion

        #region LoadCustom
        /// <summary>
        /// Rebuilds the query, parameter and field lists from the sidecar XML. Both a missing file
        /// name and a missing file are reported as FileNotFoundException, which
        /// InnerTextControl_DocumentLoaded ignores. Any other failure stops the load and is
        /// returned.
        /// </summary>
        public Exception LoadCustomFile(string customFileName = null)
        {
            customFileName = customFileName ?? GetCustomFileName();
            if (string.IsNullOrEmpty(customFileName))
                return new FileNotFoundException("Custom file is not defined");

            if (!File.Exists(customFileName))
                return new FileNotFoundException("Custom file is not exists");
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(customFileName);

                // Fields and queries are cleared only after the XML has parsed. A malformed file
                // therefore leaves the current lists intact.
                XmlNodeList xmlQueryList = xmlDoc.SelectNodes("/root/Queries/Query");
                FieldsList.Clear();
                Queries.Clear();


                foreach (XmlNode xmlQuery in xmlQueryList)
                {
                    // Each Query element needs a QueryText child and a Name attribute. Without
                    // either one the node access throws and the whole load fails.
                    var queryText = (XmlElement)xmlQuery.SelectSingleNode("QueryText");

                    TextEditorPlus.CustomQuery customQuery = new TextEditorPlus.CustomQuery(queryText.InnerText)
                    {
                        Name = xmlQuery.Attributes["Name"].Value
                    };

                    var xmlSelector = (XmlElement)xmlQuery.SelectSingleNode("RecordSelector");
                    if (xmlSelector != null)
                        customQuery.RecordSelector = new RecordSelector(customQuery, xmlSelector);

                    // Queries must be complete before the field loop, because record selector
                    // fields look up their query here by DataSourceName.
                    Queries.Add(customQuery);
                }




                // The tree rebuild is posted rather than run inline, so it runs after this method
                // and sees the finished query list.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeFieldItems();
                }));



                // Load Sql Parameters ...
                XmlNodeList xmlSqlParameterList = xmlDoc.SelectNodes("/root/Parameters/SqlParameter");
                // Parameters are replaced wholesale. Each SqlParameter element builds its own
                // object from its XML.
                ParametersList.Clear();
                foreach (XmlNode xmlQuery in xmlSqlParameterList)
                {
                    TextEditorPlus.SqlParameter parameter = new TextEditorPlus.SqlParameter(xmlQuery);

                    ParametersList.Add(parameter);
                }




                // The parameter tree is also refreshed later through the dispatcher, and only
                // after ParametersList has been fully rebuilt.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeParametersItems();
                }));


                // Load and create Fields...
                foreach (ApplicationField textField in this.GetAllFields<ApplicationField>())
                {
                    var element = (XmlElement)xmlDoc.SelectSingleNode("/root/Fields/*[@id='" + textField.ID + "']");
                    if (element != null)
                    {
                        // In this pass only DbText elements create wrappers, each wrapping the
                        // application field in a MergeField.
                        if (element.Name == CustomFieldType.DbText.ToString())
                        {
                            FieldsList.Add(new TextEditorPlus.TxDbText(this, new MergeField(textField), element));
                        }
                    }
                }

                // Second pass over the editor's text fields. The element name is parsed into
                // CustomFieldType, and names that fail to parse are skipped.
                foreach (TextField textField in this.GetAllFields<TextField>())
                {
                    var element = (XmlElement)xmlDoc.SelectSingleNode("/root/Fields/*[@id='" + textField.ID + "']");
                    // Each case builds the wrapper type for that kind from the document field and
                    // its saved element. Kinds without a case here create nothing.
                    if (element != null && Enum.TryParse(element.Name, out CustomFieldType customFieldType))
                    {
                        switch (customFieldType)
                        {
                            case CustomFieldType.DbText:
                                ApplicationField appField = textField as ApplicationField;
                                if (appField == null)
                                    continue;
                                FieldsList.Add(new TextEditorPlus.TxDbText(this, new MergeField(appField), element));
                                break;
                            case CustomFieldType.CheckBox:
                                FieldsList.Add(new TextEditorPlus.TxCheckBox(this, textField, element));
                                break;
                            case CustomFieldType.DatePicker:
                                FieldsList.Add(new TextEditorPlus.TxDatePicker(this, textField, element));
                                break;
                            case CustomFieldType.Today:
                                FieldsList.Add(new TextEditorPlus.TxToday(this, textField, element));
                                break;
                            case CustomFieldType.DropdownList:
                                FieldsList.Add(new TextEditorPlus.TxComboBox(this, textField, element));
                                break;
                            case CustomFieldType.Signature:
                                FieldsList.Add(new TextEditorPlus.TxDbSignature(this, textField, element));
                                break;
                            case CustomFieldType.QueryRecordSelector:
                                // A record selector saved without a DataSourceName child, or whose
                                // query is gone or has no RecordSelector, is silently left out.
                                var el = (XmlElement)element.SelectSingleNode("DataSourceName");
                                if (el != null)
                                {
                                    string dataSourceName = el.InnerText;
                                    TextEditorPlus.CustomQuery query = Queries.FirstOrDefault(item => item.Name == dataSourceName);
                                    if (query == null || query.RecordSelector == null)
                                        continue;

                                    FieldsList.Add(new TextEditorPlus.TxRecordSelector(this, query, textField, element));
                                }
                                break;
                        }
                    }
                }

                // Success means the three lists now reflect the sidecar. The tree refreshes are
                // still pending on the dispatcher at this point.
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        #endregion


        #region SaveCustom
        /// <summary>
        /// Writes GenerateXmlDefinition to the sidecar path and overwrites any existing file. A
        /// document that is not .tx returns FileNotFoundException and writes nothing.
        /// </summary>
        public Exception SaveCustomFile()
        {
            string customFileName = GetCustomFileName();
            if (string.IsNullOrEmpty(customFileName))
                return new FileNotFoundException("Custom file is not defined");
            try
            {
                XmlDocument xmlDoc = GenerateXmlDefinition();
                xmlDoc.Save(customFileName);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
        #endregion

        #region BindMergeFields
        /// <summary>
        /// Fills every merge field from the database over one shared connection. The first failing
        /// field stops the loop, so later fields stay unbound. It can optionally show the error and
        /// scroll to and highlight the failing field, and returns the exception or null.
        /// </summary>
        public Exception BindMergeFields(bool showError = false, bool gotoFieldWithError = false)
        {
            TextEditorPlus.TxDbText  textItem = null; //stored for using in exception treatment

            IEnumerable<TextEditorPlus.TxDbText> coll = FieldsList.OfType<TextEditorPlus.TxDbText>();

            // Headers and footers are captured once up front. Each merge field is then checked
            // against them to decide whether a header or footer must be activated before binding.
            var headersAndFooters = InnerTextControl.HeadersAndFooters.OfType<HeaderFooter>().ToArray();

            try
            {
                using (UniversalCPR dbContext = UniversalCPR.Open(Common.SelectedDbDescription.ServerName, Common.SelectedDbDescription.DatabaseName))
                {
                   
                    foreach (TextEditorPlus.TxDbText dbText in coll)
                    {
                        textItem = dbText;
                        // A merge field that lives in a header or footer is found by comparing
                        // application field IDs. That header or footer is activated around
                        // DataBind and deactivated right after.
                        HeaderFooter hf = headersAndFooters.FirstOrDefault(item => item.ApplicationFields != null && item.ApplicationFields.OfType<ApplicationField>().Any(fieldItem => fieldItem.ID == dbText.DatabaseField.ID));

                        if (hf != null)
                            hf.Activate();

                        dbText.DataBind(dbContext);
                        if (hf != null)
                            hf.Deactivate();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the field that failed when one was reached, or gives a general
                // text when the failure came before the first field, for example while opening the
                // connection.
                var msg = textItem == null ? "Error binding data to Merge Fields" : "Error of «" + textItem.DatabaseField?.Name + "»";
                if (showError)
                    Common.ShowError(ex.ExtendedEfMessage(), msg);
                if (gotoFieldWithError && textItem?.DatabaseField != null)
                {
                    // The failing field is brought into view and temporarily highlighted so the
                    // user can see which one broke the binding.
                    textItem.DatabaseField.ApplicationField.ScrollTo();
                    textItem.DatabaseField.ApplicationField.HighlightMode = HighlightMode.Temporary;
                }
                return ex;
            }
            return null;
        }
        #endregion
        #endregion


        #region Events Handling
        /// <summary>
        /// Runs once per inner editor instance. It installs the custom context menu hook, creates
        /// the waiting popup, subscribes to document and field events and adds the two extra
        /// toolbars from the template resources.
        /// </summary>
        private void InnerTextControlStandart_Loaded(object sender, RoutedEventArgs e)
        {
            if (initializedTextControlStandart == InnerTextControlStandart)
                return;
            initializedTextControlStandart = InnerTextControlStandart;
            // The controller calls this action before opening its own context menu. Setting
            // MenuE.Cancel suppresses the built-in menu whenever this code shows one of its own.
            InnerTextControlStandart.HandlingController.TextControlEvents.TextContextMenuOpeningExternalAction =
                (menuSender, MenuE) =>
                {
                    TextControl tx = menuSender as TextControl;
                    if (tx == null)
                        return;

                    // Only editable documents with a right-click location that includes
                    // application fields are handled. Every other click falls through to the
                    // default menu.
                    if (tx.CanEdit && ((MenuE.ContextMenuLocation & ContextMenuLocation.ApplicationFields) != 0))
                    {
                        // clicked on a application field

                        TextField field = tx.GetTextFields(TextFieldType.ApplicationField | TextFieldType.TextField).GetItem();
                        // No field at the input position means the click was not on a field, and
                        // the default menu stays.
                        if (field == null)
                            return;


                        // check if text editor plus field exists for that text field

                        ContextMenu contextMenu = new ContextMenu();
                        
                        // A field is custom only when FieldsList has a wrapper with the same ID.
                        // The first such wrapper decides the menu.
                        TextEditorPlus.CustomField customField = FieldsList.FirstOrDefault(item => item.ID == field.ID);

                        // A field without a wrapper gets the shared ApplicationFieldsContextMenu
                        // resource. Its first two items are bound to the standard properties and
                        // delete actions, and the default menu is cancelled even when the resource
                        // is missing.
                        if (customField == null)
                        {
                            // generic application field not found

                            contextMenu = tx.FindResource("ApplicationFieldsContextMenu") as ContextMenu;

                            if (contextMenu != null)
                            {
                                contextMenu.IsOpen = true;

                                (contextMenu.Items[0] as MenuItem)?.Apply("TXITEM_FieldProperties");
                                (contextMenu.Items[1] as MenuItem)?.Apply("TXITEM_DeleteField");
                            };

                            MenuE.Cancel = true;
                            return;

                        }


                        // open text editor plus field context menu

                        #region Making menu items

                        switch (customField.FieldType)
                        {
                            // Merge fields get a properties item that opens the field's own
                            // dialog, plus a delete item that removes both the wrapper and the
                            // document field through DeleteField.
                            case CustomFieldType.DbText:

                                MenuItem menuItem = new MenuItem() { Header = "Field _Properties…" };
                                menuItem.Apply("TXITEM_FieldProperties");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    ((TextEditorPlus.TxDbText)customField).DatabaseField.ShowDialog();
                                };
                                contextMenu.Items.Add(menuItem);


                                menuItem = new MenuItem() { Header = "_Delete Field" };
                                menuItem.Apply("TXITEM_DeleteField");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    DeleteField(customField);
                                };
                                contextMenu.Items.Add(menuItem);


                                contextMenu.IsOpen = true;
                                break;

                            // Date pickers get a format dialog, an item that sets Date to null,
                            // and the delete item.
                            case CustomFieldType.DatePicker:
                                menuItem = new MenuItem() { Header = "Field _Properties…" };
                                menuItem.Apply("TXITEM_FieldProperties");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    ((TextEditorPlus.TxDatePicker)customField).SetFormat();
                                };
                                contextMenu.Items.Add(menuItem);

                                menuItem = new MenuItem() { Header = "Clear Date" };
                                menuItem.Apply("TXITEM_FieldProperties");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    ((TextEditorPlus.TxDatePicker)customField).Date = null;
                                };
                                contextMenu.Items.Add(menuItem);

                                menuItem = new MenuItem() { Header = "_Delete Field" };
                                menuItem.Apply("TXITEM_DeleteField");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    DeleteField(customField);
                                };
                                contextMenu.Items.Add(menuItem);

                                contextMenu.IsOpen = true;
                                break;

                            // Today fields edit their format through a DateField dialog. The
                            // result is written only on OK, and the document text is then
                            // re-rendered from FormattedText.
                            case CustomFieldType.Today:
                                menuItem = new MenuItem() { Header = "Field _Properties…" };
                                menuItem.Apply("TXITEM_FieldProperties");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    string format = customField.TextFormat ?? string.Empty;

                                    DateField dateField = new DateField { Format = format };
                                    if (dateField.ShowDialog() != DialogResult.OK)
                                        return;

                                    customField.TextFormat = dateField.Format;
                                    customField.TextField.Text = customField.FormattedText;
                                };
                                contextMenu.Items.Add(menuItem);


                                menuItem = new MenuItem() { Header = "_Delete Field" };
                                menuItem.Apply("TXITEM_DeleteField");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    DeleteField(customField);
                                };
                                contextMenu.Items.Add(menuItem);


                                contextMenu.IsOpen = true;
                                break;

                            // Every other kind gets only the delete item, except custom combo
                            // boxes, which also get an item for editing the list.
                            default:
                                menuItem = new MenuItem() { Header = "_Delete Field" };
                                menuItem.Apply("TXITEM_DeleteField");
                                menuItem.Click += (mSender, mE) =>
                                {
                                    DeleteField(customField);
                                };
                                contextMenu.Items.Add(menuItem);


                                // This data source name is the one
                                // InsertCustomListCommand_Executed gives to user-defined lists.
                                // Only those lists get the Edit Items entry.
                                if (customField.DataSourceName == "CustomCombobox")
                                {
                                    menuItem = new MenuItem() { Header = "Edit Items" };
                                    menuItem.Click += (mSender, mE) =>
                                    {
                                        var comboBox = customField as TxComboBox;
                                        if (comboBox == null)
                                            return;
                                        // The dialog edits the combo box in place. After OK, the
                                        // visible text is reset to the box's default text.
                                        CustomListDialog customListDialog = new CustomListDialog(this, comboBox, this);
                                        customListDialog.ShowDialog();
                                        if (customListDialog.DialogResult == true)
                                        {
                                            comboBox.TextField.Text = comboBox.DefaultText;
                                        }
                                    };
                                    // Inserted at index 0, so Edit Items appears above Delete
                                    // Field.
                                    contextMenu.Items.Insert(0, menuItem);
                                }
                                contextMenu.IsOpen = true;
                                break;


                        }
                        #endregion

                        // Reached only for custom fields, after their own menu is open, so the
                        // built-in menu does not also appear.
                        MenuE.Cancel = true;
                    }
                };


            #region TextControl initialization
            // Placed over the inner editor and closed at first. DisplayWaitingPopup opens and
            // closes it around the long cleanup commands.
            waitingPopup = new Popup { Style = ResourceHelper.GetStyle("WaitingPopupStyle"), PlacementTarget = InnerTextControl, IsOpen = false };
            // DocumentLoaded triggers the sidecar load, and the field created and deleted events
            // keep FieldsList matched to the document's fields.
            InnerTextControl.DocumentLoaded += InnerTextControl_DocumentLoaded;
            InnerTextControl.Loaded += InnerTextControl_Loaded;
            InnerTextControl.TextFieldCreated += InnerTextControl_TextFieldCreated;
            InnerTextControl.TextFieldDeleted += InnerTextControl_TextFieldDeleted;

            // Used to put the checkbox font back after a formatting change; see
            // InnerTextControl_CharFormatChanged.
            InnerTextControl.CharFormatChanged += InnerTextControl_CharFormatChanged;
            #endregion


            #region Adding Toolbars to InnerTextControlStandart.ToolBarTray
            // The two toolbar templates come from this control's own template resources, and each
            // toolbar is added only when its template exists. The parameter toolbar is placed in
            // band 1, a row below the default band.
            if (InnerTextControlStandart?.ToolBarTray != null)
            {
                ControlTemplate templeToolBarTemplate = Template.Resources["AdditionalToolBarTemplate"] as ControlTemplate;
                if (templeToolBarTemplate != null)
                    InnerTextControlStandart.ToolBarTray.ToolBars.Add(new ToolBar { Template = templeToolBarTemplate });

                ControlTemplate parameterToolBarTemplate = Template.Resources["ParametersToolBarTemplate"] as ControlTemplate;
                if (parameterToolBarTemplate != null)
                    InnerTextControlStandart.ToolBarTray.ToolBars.Add(new ToolBar { Template = parameterToolBarTemplate, Band = 1 });
            }
            #endregion
        }

        /// <summary>
        /// Unsubscribes itself at once, so the save handlers are registered only once. Both Save
        /// and Save As then also write the sidecar XML.
        /// </summary>
        private void InnerTextControl_Loaded(object sender, RoutedEventArgs e)
        {
            InnerTextControl.Loaded -= InnerTextControl_Loaded;
            InnerTextControlStandart.CommandSet.AddCommandHandler(TxTextControlActions.saveFile, new DoWorkEventHandler(InnerTextControl_SaveFile));
            InnerTextControlStandart.CommandSet.AddCommandHandler(TxTextControlActions.saveAs, new DoWorkEventHandler(InnerTextControl_SaveFile));
        }

        /// <summary>
        /// Posted at DataBind priority, so the sidecar load runs after the document has finished
        /// loading. It does nothing under external management.
        /// </summary>
        private void InnerTextControl_DocumentLoaded(object sender, EventArgs e)
        {
            InnerTextControl.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(
                () =>
                {
                    if (IsExternalManagement)
                        return;

                    Exception ex = LoadCustomFile();
                    if (ex == null)
                    {
                        // The load itself makes the document look edited. Resetting the dirty flag
                        // keeps a freshly opened document from asking to be saved.
                        InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = false;
                        InnerTextControl.ClearUndo(); //To prevent the user to undo the document filling action that makes this loaded document "dirty" after its opening
                        return;
                    }
                    // No sidecar, or a document that is not .tx, is a normal case and is passed
                    // over silently. Any other error is shown.
                    if (ex is FileNotFoundException)
                        return;

                    Common.ShowError(Common.CreateErrorMessage(ex), "Error loading document");
                }));
        }

        /// <summary>
        /// When the editor creates a field whose ID already has a wrapper, the wrapper is cloned
        /// onto the new document field and the clone is registered too. A Clone that returns null
        /// adds nothing.
        /// </summary>
        private void InnerTextControl_TextFieldCreated(object sender, TextFieldEventArgs e)
        {
            TextEditorPlus.CustomField customField = FieldsList.FirstOrDefault(item => item.ID == e.TextField.ID);
            if (customField == null)
                return;

            var newCustomField = customField.Clone(e.TextField);
            if (newCustomField != null)
                FieldsList.Add(newCustomField);
        }

        /// <summary>
        /// Removes only the first wrapper with the deleted field's ID. Other wrappers sharing that
        /// ID stay in FieldsList.
        /// </summary>
        private void InnerTextControl_TextFieldDeleted(object sender, TextFieldEventArgs e)
        {
            TextEditorPlus.CustomField customField = FieldsList.FirstOrDefault(item => item.ID == e.TextField.ID);
            if (customField != null)
                FieldsList.Remove(customField);
        }

        /// <summary>
        /// Procedure that checks if the current changing char attribute matches to checkbox custom field and if true restore the original native field
        /// </summary>
        /// <param name="sender">Object of type "TextControl"</param>
        /// <param name="e">Event argument</param>
        private void InnerTextControl_CharFormatChanged(object sender, EventArgs e)
        {
            #region Restore the char attributes of checkboxes

            //Saving of the initial positions and lengt of selection 
            int SelectionStart = InnerTextControl.Selection.Start;
            // Both saved values bound the overlap test below. With Start 10 and Length 5,
            // checkboxes whose field starts anywhere from 10 through 15 have their font put back.
            int SelectionLength = InnerTextControl.Selection.Length;

            //List of checkboxes that overlaps the current selection
            var textList = FieldsList.OfType<TextEditorPlus.TxCheckBox>().Where(field => field.TextField.Start >= SelectionStart && field.TextField.Start <= SelectionStart + SelectionLength).ToList();

            //for each checkbox in the list...
            textList.ForEach(item =>
            {
                //...select the original native field...
                InnerTextControl.Select(item.TextField.Start - 1, item.TextField.Length);
                //...and changing its font to Wingdings
                InnerTextControl.Selection.FontName = "Wingdings";
            });

            //Restoring of the initial positions and lengt of selection 
            InnerTextControl.Selection = new TXTextControl.Selection(SelectionStart, SelectionLength);
            #endregion
        }

        /// <summary>
        /// Attached to both the saveFile and saveAs actions. Any error from SaveCustomFile is
        /// dropped here because the returned exception is not examined.
        /// </summary>
        private void InnerTextControl_SaveFile(object sender, DoWorkEventArgs e)
        {
            if (IsExternalManagement)
                return;
            SaveCustomFile();
        }


        #region Commands Execution
        private void RefreshParametersCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // When ShowAdditionalElements is on, the refresh runs only in Edit mode with
            // preview switched on.
            if (ShowAdditionalElements == true && (PreviewTemplate == false || EditMode != EditMode.Edit))
                return;

            // Without a client or case, the list is reloaded with case reselection and merge
            // fields are bound when it arrives. Otherwise the merge fields are bound straight
            // away.
            if (SelectedClient == null || SelectedCase == null)
                GetClientList(true, true);
            else
                BindMergeFields(true, true);
        }

        /// <summary>
        /// Inserts a merge field for the clicked column node. The field name is a readable prefix
        /// plus the column name, and a space is then typed after the field.
        /// </summary>
        private void InsertFieldCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem fieldItem = e.Argument as FieldItem;
            if (fieldItem == null)
                return;

            string tempName;
            // The three view constants map to their display names, and any other data source, such
            // as a custom query, uses its own name. DataSourceName v_Client_Summary with Name
            // First Name gives Patient:First Name.
            switch (fieldItem.DataSourceName)
            {
                case PatientObjectName:
                    tempName = PatientFieldItemName;
                    break;
                case CaseObjectName:
                    tempName = CaseFieldItemName;
                    break;
                case BusinessCenterObjectName:
                    tempName = BusinessCenterFieldItemName;
                    break;
                default:
                    tempName = fieldItem.DataSourceName;
                    break;
            }
            // An empty column name gives an empty field name with no prefix at all.
            tempName = string.IsNullOrEmpty(fieldItem.Name) ? string.Empty : tempName + ":" + fieldItem.Name;

            TextEditorPlus.TxDbText dbText = new TextEditorPlus.TxDbText(this, tempName, fieldItem.DataSourceName, fieldItem.Name);
            AddField(dbText);

            // The input position is set after the field's last character and a space is typed
            // there, which leaves the caret outside the new field.
            if (dbText.DatabaseField != null)
            {
                InnerTextControl.InputPosition = new TXTextControl.InputPosition(dbText.DatabaseField.Start + dbText.DatabaseField.Length - 1, TextFieldPosition.After);
                InnerTextControl.Selection.Text = " ";
            }
        }

        /// <summary>
        /// Allows one record selector per data source. If one is already registered, it is scrolled
        /// into view and highlighted instead of inserting a second.
        /// </summary>
        private void InsertRecordSelectorCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem fieldItem = e.Argument as FieldItem;
            if (fieldItem == null)
                return;

            var customField = FieldsList.FirstOrDefault(item => item.FieldType == CustomFieldType.QueryRecordSelector && item.DataSourceName == fieldItem.DataSourceName);
            if (customField != null)
            {
                customField.TextField.ScrollTo();
                customField.TextField.HighlightMode = HighlightMode.Temporary;
                return;
            }

            // The selector is built from the query that the tree node names, and nothing happens
            // when that query no longer exists.
            TextEditorPlus.CustomQuery query = Queries.FirstOrDefault(item => item.Name == fieldItem.DataSourceName);
            if (query == null)
                return;
            TextEditorPlus.TxRecordSelector txRecordSelector = new TextEditorPlus.TxRecordSelector(this, query);
            AddField(txRecordSelector);
        }

        private void InsertDropdownListCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem fieldItem = e.Argument as FieldItem;
            if (fieldItem == null)
                return;

            // Loads the list values from the database using the node's DataSourceName, such as
            // Province. The same key becomes the combo box's data source, and the node's Name
            // becomes its label.
            List<string> items = Common.LoadListFromDataBase(fieldItem.DataSourceName);
            TxComboBox txComboBox = new TxComboBox(this, items, fieldItem.DataSourceName, fieldItem.Name, null, fieldItem.DataSourceName);
            AddField(txComboBox);
        }

        /// <summary>
        /// Opens the list editor and, on OK, inserts a combo box with data source CustomCombobox.
        /// Query text is kept only when the dialog is set to a query-based list.
        /// </summary>
        private void InsertCustomListCommand_Executed(object sender, DoWorkEventArgs e)
        {
            CustomListDialog customListDialog = new CustomListDialog(this, this) { DefaultText = "-Enter list values here-" };
            customListDialog.ShowDialog();
            if (customListDialog.DialogResult == true)
            {
                string queryText = customListDialog.IsQueryBasedList ? customListDialog.QueryText : null;
                var textComboBox = new TextEditorPlus.TxComboBox(this, customListDialog.Items, "CustomCombobox", CustomFieldType.DropdownList.ToString(), queryText, customListDialog.DefaultText);
                AddField(textComboBox);
            }
        }

        private void InsertCustomControlCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem fieldItem = e.Argument as FieldItem;
            if (fieldItem == null)
                return;

            CustomField newCustomField = null;

            // Matched on the node's display Name. These strings must equal the names given in the
            // constructor's tree, and any other name inserts nothing.
            switch (fieldItem.Name)
            {
                case "Checkbox":
                    newCustomField = new TxCheckBox(this, string.Empty, string.Empty);
                    break;
                case "DatePicker":
                    newCustomField = new TxDatePicker(this, string.Empty, string.Empty);
                    break;
                case "Today Date":
                    newCustomField = new TxToday(this, string.Empty, string.Empty);
                    break;
                case "Signature":
                    newCustomField = new TxDbSignature(this, "Please select signing person");
                    break;
            }

            if (newCustomField != null)
                AddField(newCustomField);
        }

        /// <summary>
        /// Removes every application field whose TypeName starts with FORM from every formatted
        /// part, while the waiting popup is shown. The task is started on the current
        /// synchronization context, so the removal runs on the UI thread after this handler yields.
        /// </summary>
        private async void RemoveFormFieldsCommand_Executed(object sender, DoWorkEventArgs e)
        {
            DisplayWaitingPopup(true);
            IEnumerable<IFormattedText> textParts = InnerTextControl.TextParts.OfType<IFormattedText>();
            Task<int> t = new Task<int>(() =>
            {
                int count = 0;

                foreach (IFormattedText part in textParts)
                {
                    // The matches are copied to a list before any are removed, so the part's
                    // collection is not changed while it is being enumerated.
                    List<ApplicationField> formFieldsList = part.ApplicationFields.OfType<ApplicationField>().Where(item => item.TypeName.StartsWith("FORM")).ToList();
                    count += formFieldsList.Count;
                    foreach (ApplicationField field in formFieldsList)
                    {
                        part.ApplicationFields.Remove(field);
                    }
                }

                return count;
            });
            t.Start(TaskScheduler.FromCurrentSynchronizationContext());

            int removedCount;
            try
            {
                removedCount = await t;
            }
            finally
            {
                // The finally block closes the popup and re-enables the editor even if removal
                // throws. The dirty flag is set only when at least one field was removed.
                DisplayWaitingPopup(false);
            }
            if (removedCount > 0)
                InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
        }

        /// <summary>
        /// Removes checkbox-like text fields that have no wrapper in FieldsList. With the same
        /// UI-thread task pattern, it marks the document dirty only when something was removed.
        /// </summary>
        private async void RemoveUnattachedCheckboxesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            DisplayWaitingPopup(true);
            IEnumerable<IFormattedText> textParts = InnerTextControl.TextParts.OfType<IFormattedText>();
            Task<int> t = new Task<int>(() =>
            {
                int count = 0;

                foreach (IFormattedText part in textParts)
                {
                    // A field counts as a checkbox when its whole text is one of the two single
                    // characters used for checkboxes here. It is unattached when no wrapper in
                    // FieldsList shares its ID.
                    List<TextField> checkBoxesList = part.TextFields.OfType<TextField>().Where(item => item.Text == $"{'þ'}" || item.Text == $"{'o'}").Where(item => !FieldsList.Any(fieldsListItem => fieldsListItem.ID == item.ID)).ToList();
                    count += checkBoxesList.Count;
                    foreach (TextField item in checkBoxesList)
                    {
                        part.TextFields.Remove(item);
                    }
                }

                return count;
            });
            t.Start(TaskScheduler.FromCurrentSynchronizationContext());

            int removedCount;
            try
            {
                removedCount = await t;
            }
            finally
            {
                DisplayWaitingPopup(false);
            }
            if (removedCount > 0)
                InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
        }

        /// <summary>
        /// Repairs checkboxes that share one ID. It first drops every wrapper after the first in
        /// each same-ID group of FieldsList, then gives each extra document field a new TxCheckBox
        /// wrapper. The result counts groups, not fields.
        /// </summary>
        private async void SplitDuplicateCheckboxesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            DisplayWaitingPopup(true);
            IEnumerable<IFormattedText> textParts = InnerTextControl.TextParts.OfType<IFormattedText>();
            Task<int> t = new Task<int>(() =>
            {
                int count = 0;

                foreach (IFormattedText part in textParts)
                {
                    // This query is lazy. It is evaluated at the grouping below, after FieldsList
                    // has been thinned.
                    IEnumerable<TextField> checkBoxesList = part.TextFields.OfType<TextField>().Where(item => item.Text == $"{'þ'}" || item.Text == $"{'o'}");

                    // Wrapper deduplication runs inside the per-part loop, so after the first part
                    // it finds nothing left to remove.
                    foreach (var grouping in FieldsList.GroupBy(item => item.ID))
                    {
                        TextEditorPlus.CustomField[] groupfields = grouping.ToArray();
                        for (int i = 0; i < groupfields.Length; i++)
                        {
                            if (i == 0)
                                continue;
                            var checkBox = groupfields[i] as TextEditorPlus.TxCheckBox;
                            if (checkBox != null)
                            {
                                FieldsList.Remove(groupfields[i]);
                                // Unsubscribing is posted to the dispatcher with the removed
                                // wrapper captured, so it runs after the task body has finished.
                                Dispatcher.BeginInvoke(new Action(() => { checkBox.UnsubscribeFromClicked(); }));
                            }
                        }
                    }

                    // Only checkbox fields whose ID has a wrapper are grouped. Groups of size two
                    // or more count once each, so three fields with ID 7 add 1 to the count.
                    IEnumerable<IGrouping<int, TextField>> groups = checkBoxesList.Where(item => FieldsList.Any(fieldsListItem => fieldsListItem.ID == item.ID)).GroupBy(item => item.ID).Where(groupItem => groupItem.Count() > 1);
                    count += groups.Count();

                    foreach (IGrouping<int, TextField> grouping in groups)
                    {
                        TextField[] groupFields = grouping.ToArray();
                        // The first field in each group keeps the existing wrapper. Each later
                        // field gets a fresh TxCheckBox through AddField, posted to run after the
                        // task body.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            for (int i = 0; i < groupFields.Length; i++)
                            {
                                if (i == 0)
                                    continue;

                                AddField(new TextEditorPlus.TxCheckBox(this, groupFields[i]));
                            }
                        }));
                    }
                }

                return count;
            });
            t.Start(TaskScheduler.FromCurrentSynchronizationContext());

            int splitCount;
            try
            {
                splitCount = await t;
            }
            finally
            {
                DisplayWaitingPopup(false);
            }
            if (splitCount > 0)
                InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
        }

        /// <summary>
        /// Opens the data source dialog, filled from a predefined query when e.Argument names one.
        /// On OK it adds the query, then rebuilds the tree and selects the new node once the
        /// dispatcher runs.
        /// </summary>
        private void NewDataSourceCommand_Executed(object sender, DoWorkEventArgs e)
        {
            TextEditorPlus.CustomQuery customQueryFromPredefind = TextEditorPlus.CustomQuery.CreatePredefinedQuery(e.Argument as string);
            var dialog = new CustomDataSourceDialog(this, null);
            if (customQueryFromPredefind != null)
            {
                dialog.SetDatasourceValues(customQueryFromPredefind);
            }
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                Queries.Add(dialog.Query);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeFieldItems();
                    // Selection happens after the rebuild, because the node for the new query
                    // exists only after InitializeFieldItems has run.
                    SetSelectedTreeItem(typeof(FieldItem), dialog.Query.Name);
                }));
            }
        }

        private void DataSourcePropertiesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem currentFieldItem = e.Argument as FieldItem;
            if (currentFieldItem == null)
                return;

            // Query nodes are named after their query, so the clicked node's Name finds the query
            // to edit.
            TextEditorPlus.CustomQuery query = Queries.FirstOrDefault(item => item.Name == currentFieldItem.Name);
            if (query == null)
                return;

            var dialog = new CustomDataSourceDialog(this, query);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeFieldItems();
                    SetSelectedTreeItem(typeof(FieldItem), query.Name);
                }));
            }
        }

        /// <summary>
        /// After confirmation it removes the query. Once the dispatcher runs, it rebuilds the tree,
        /// deletes the query's record selector and merge fields from the document and marks it
        /// dirty.
        /// </summary>
        private void DeleteDataSourceCommand_Executed(object sender, DoWorkEventArgs e)
        {
            FieldItem currentFieldItem = e.Argument as FieldItem;
            if (currentFieldItem == null)
                return;

            TextEditorPlus.CustomQuery query = Queries.FirstOrDefault(item => item.Name == currentFieldItem.Name);
            if (query == null)
                return;

            if (Common.ShowConfirmation($"Are you sure you want to delete DataDource \"{query.Name}\"?"))
            {
                Queries.Remove(query);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeFieldItems();
                    TextEditorPlus.TxRecordSelector txRecordSelector = ((IListsManager)this).GetTxRecordSelector(query.Name);
                    if (txRecordSelector != null)
                        DeleteField(txRecordSelector);
                    // GetDbFields returns a materialized list, so DeleteField can remove entries
                    // from FieldsList during this loop.
                    foreach (TextEditorPlus.TxDbText item in ((IListsManager)this).GetDbFields(query.Name))
                    {
                        DeleteField(item);
                    }

                    InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
                }));
            }
        }

        private void NewSqlParameterCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // A predefined parameter fills the dialog. If it has query text, its items are loaded
            // at once and the first item is chosen when no value was set.
            TextEditorPlus.SqlParameter parameterFromPredefind = TextEditorPlus.SqlParameter.CreatePredefinedSqlParameter(e.Argument as string);
            var dialog = new SqlParametersDialog(this, null);
            if (parameterFromPredefind != null)
            {
                dialog.SetSqlParameterValues(parameterFromPredefind);
                if (!string.IsNullOrEmpty(dialog.QueryText))
                {
                    dialog.FillItemsCommand.Execute(null);
                    if (dialog.SelectedValue == null)
                        dialog.SelectedValue = dialog.Items.FirstOrDefault();
                }
            }
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                // On OK the parameter is added, and the tree is rebuilt and the new node selected
                // after the dispatcher runs.
                ParametersList.Add(dialog.Parameter);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeParametersItems();
                    SetSelectedTreeItem(typeof(ParameterItem), dialog.Parameter.Name);
                }));
            }
        }

        private void SqlParameterPropertiesCommand_Executed(object sender, DoWorkEventArgs e)
        {
            // Cast to the IParameterItem interface, and the parameter is found by the item's Name.
            IParameterItem currentParameterItem = e.Argument as IParameterItem;
            if (currentParameterItem == null)
                return;

            TextEditorPlus.SqlParameter parameter = ParametersList.FirstOrDefault(item => item.Name == currentParameterItem.Name);
            if (parameter == null)
                return;

            var dialog = new SqlParametersDialog(this, parameter);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeParametersItems();
                    SetSelectedTreeItem(typeof(ParameterItem), parameter.Name);
                    // After an edit the parameter tree is rebuilt and merge fields are refreshed,
                    // so values that depend on the changed parameter are fetched again.
                    RefreshParametersCommand.Execute(null);
                }));
            }
        }

        private void DeleteSqlParameterCommand_Executed(object sender, DoWorkEventArgs e)
        {
            ParameterItem currentParameterItem = e.Argument as ParameterItem;
            if (currentParameterItem == null)
                return;

            TextEditorPlus.SqlParameter parameter = ParametersList.FirstOrDefault(item => item.Name == currentParameterItem.Name);
            if (parameter == null)
                return;

            // The first query whose text names @parameter blocks the deletion, and its name is
            // shown in the error.
            TextEditorPlus.CustomQuery query = Queries.FirstOrDefault(item => !string.IsNullOrEmpty(item.QueryText) && TextEditorPlus.Common.LoadParameterNamesFromQueryText(item.QueryText).Any(itemName => itemName == "@" + parameter.Name));
            if (query != null)
            {
                TextEditorPlus.Common.ShowError($"DataSource \"{query.Name}\" depend of Parameter @{parameter.Name}", "Parameter deletion error");
                return;
            }


            var comboBox = FieldsList.OfType<TxComboBox>().FirstOrDefault(item => !string.IsNullOrEmpty(item.QueryText) && TextEditorPlus.Common.LoadParameterNamesFromQueryText(item.QueryText).Any(itemName => itemName == "@" + parameter.Name));
            if (comboBox != null)
            {
                TextEditorPlus.Common.ShowError($"Highlighted CustomList depend of Parameter @{parameter.Name}", "Parameter deletion error");
                comboBox.TextField.ScrollTo();
                comboBox.TextField.HighlightMode = HighlightMode.Temporary;
                return;
            }


            if (TextEditorPlus.Common.ShowConfirmation($"Are you sure you want to delete SqlParameter \"{parameter.Name}\"?"))
            {
                // Removed only after confirmation. The tree rebuild and the dirty flag follow
                // through the dispatcher.
                ParametersList.Remove(parameter);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InitializeParametersItems();
                    InnerTextControlStandart.HandlingController.FileHandler.IsDocumentDirty = true;
                }));
            }
        }

        /// <summary>
        /// Rebinds all merge fields with the current client and case, showing any error and jumping
        /// to the failing field.
        /// </summary>
        private void RefreshPreviewCommand_Executed(object sender, DoWorkEventArgs e)
        {
            BindMergeFields(true, true);
        }
        #endregion

        /// <summary>
        /// Finds a node by name among the direct children of the database root or the parameter
        /// root and passes it to SetSelectedItemCommand. Deeper nodes such as table columns are not
        /// searched, and an unknown name selects nothing.
        /// </summary>
        private void SetSelectedTreeItem(Type treeViewItemType, string itemName)
        {

            AbstractViewItem abstractViewItem = null;
            if (treeViewItemType == typeof(FieldItem))
            {

                FieldItem rootItem = FieldItems.FirstOrDefault(item => item.Name == DatabaseFieldItemName);
                if (rootItem == null)
                    return;

                // Query nodes are direct children of the database root, so new or edited data
                // sources can be selected here by query name.
                abstractViewItem = rootItem.FieldItems.FirstOrDefault(item => item.Name == itemName);
            }
            if (treeViewItemType == typeof(ParameterItem))
            {

                ParameterItem rootItem = ParameterItems.FirstOrDefault(item => item.Name == SqlParametersRootItemName);
                if (rootItem == null)
                    return;

                abstractViewItem = rootItem.ParameterItems.FirstOrDefault(item => item.Name == itemName);
            }

            if (abstractViewItem != null)
                SetSelectedItemCommand.Execute(abstractViewItem);
        }
        #endregion
        #endregion

     
    }
}
