/*
 * Starts the text editor either as a standalone process with one document or as a windowless WPF
 * host that serves requests from another application domain. ParseArgs is the shared entry point
 * for both. It splits a pipe-separated argument string, configures Settings and its SVN
 * file-transfer connection, and fills template or document properties from backslash-separated
 * paths. It then logs in, and returns null when the connection check or login fails. Launch and
 * the OpenTextControl request activate an already open text control window whose document compares
 * equal, and create a new window only when none matches. GetValueFromDomain replies to each
 * recognized request through SendValueToDomain and queues window work to the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SolnoVel;
using SolnoVel.Dialogs;
using CrossDomainCommunication;
using TextEditorPlus;

namespace RenveBex
{
    /// <summary>
    /// Acts as DomainProxy's recipient; GetValueFromDomain handles the named requests it receives
    /// and answers through SendValueToDomain.
    /// </summary>
    public class EntryLauncher : IDomainRecipient
    {
        #region Properties, Fields
        /// <summary>
        /// When the first argument equals this value, EntryLaunch switches to hosting mode and
        /// parses no document.
        /// </summary>
        private const string CrossDomainArg = "CrossDomain";
        /// <summary>
        /// Dictionary keys expected in request values; TxParamCall holds the same pipe-separated
        /// string that ParseArgs reads from the command line.
        /// </summary>
        private const string TxParamCallKey = "TxParamCall";
        private const string PrintFileNameKey = "PrintFileName";
        private const string ServerNameKey = "ServerName";
        private const string DatabaseNameKey = "DatabaseName";
        private const string DestinationPathKey = "DestinationPath";
        private const string DestinationFileNameKey = "DestinationFileName";
        /// <summary>
        /// Value name used to push errors from background preparation to EventDomain, outside the
        /// usual request and reply pair.
        /// </summary>
        private const string TextControlErrorEventValueName = "TextControlErrorEvent";
        /// <summary>
        /// The EditMode key and its read-only value go into the model dictionary that Launch passes
        /// to the window.
        /// </summary>
        public const string EditModeNameKey = "EditMode";
        public const string ReadOnlyEditModeNameKey = "read-only";

        /// <summary>
        /// Domain that last sent RegisterEventDomain; it is stored even when that request is then
        /// rejected, and the background preparation reports its errors here.
        /// </summary>
        public AppDomain EventDomain { get; private set; }

        #endregion


        #region Constructor
        public EntryLauncher()
        {
            // DomainRecipient is assigned on DomainProxy itself rather than on an instance, so the
            // most recently constructed EntryLauncher is the one registered.
            DomainProxy.DomainRecipient = this;
        }
        #endregion

        #region Private Function
        internal void EntryLaunch(string[] args)
        {
            // Hosting mode: with OnExplicitShutdown the Application keeps running with no window
            // open, so windows opened and closed later through GetValueFromDomain do not end the
            // process; Run blocks until Shutdown is called.
            if (args.Any() && args[0] == CrossDomainArg)
            {
                var app = new Application();
                app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                app.Run();
                return;
            }

            // Standalone mode: a null document means the connection check or login failed, so the
            // process exits without starting WPF.
            var doc = ParseArgs(args);
            if (doc == null)
                return;
            var tempApp = new Application();

            var mainWin = new PelterelTextControlWindow(doc, null);
            // Running with a main window uses the default shutdown mode, so the process ends when
            // the last window closes.
            tempApp.Run(mainWin);
        }

        /// <summary>
        /// Configures Settings for a server and database without parsing arguments or logging in.
        /// It returns an error string, or the ping's message, and the caller treats an empty or
        /// null result as success.
        /// </summary>
        public static string PreliminaryPreparation(string serverName, string dbName)
        {
            var serverNameSeparator = @"\";

            // Picks the description flagged IsDefault, else the first one; with no descriptions at
            // all it returns an error and configures nothing.
            var defaultDbDescription = Common.DbDescriptions.FirstOrDefault(item => item.IsDefault) ?? Common.DbDescriptions.FirstOrDefault();
            if (defaultDbDescription == null)
            {
                return "SrvConn.txt file is not valid";
            }

            // Empty arguments fall back to the chosen description, so two empty strings select the
            // default server and database.
            if (string.IsNullOrEmpty(serverName))
                serverName = defaultDbDescription.ServerName;
            if (string.IsNullOrEmpty(dbName))
                dbName = defaultDbDescription.DatabaseName;
            
            Settings.Initialize(serverName, dbName);

            // Keeps the text before the last backslash as the file-transfer server: HOST\SQL01
            // gives HOST, while a name with no backslash, or whose only backslash is at index 0,
            // is used whole.
            Settings.SVN.Server = serverName.LastIndexOf(serverNameSeparator) > 0 ? serverName.Substring(0, serverName.LastIndexOf(serverNameSeparator)) : serverName;

            string errorMessage;
            // The boolean result is ignored; only the message it writes out is returned.
            Settings.SVN.PingFileTransfer(out errorMessage);
           
            return errorMessage;
        }

        /// <summary>
        /// Turns launch arguments into a TxDocument, and configures Settings and logs in as side
        /// effects. The fields are pipe-separated: login, password, server, database, a backslash
        /// path, an optional second path, and the book id last. It returns null after a failed
        /// connection check or a cancelled login dialog.
        /// </summary>
        public static TxDocument ParseArgs(string[] args)
        {
            var serverNameSeparator = @"\";
            var svnTempDir = @"C:\Program Files\Pelterel\Universal CPR\SVN_TEMP\";

            // A single argument is split on pipes directly, while several are first rejoined with
            // spaces: ["u|p|srv", "x|y"] becomes "u|p|srv x|y", which splits into u, p, "srv x"
            // and y, restoring spaces that the shell split inside a field.
            args = args.Length == 1 ? args[0].Split(new[] { '|' }) : string.Join(" ", args).Split(new[] { '|' });
            if (args.Length >= 5)
            {
                // Quotes are removed from the path field so that its first segment can match
                // presetmanager or patientmanager.
                args[4] = args[4].Replace("\"", "");
            }
            // Database used when no fourth field is given.
            var dbName = "UniversalCPR";
            var document = new TxDocument();


            // With a single field, everything below is skipped and only the login dialog runs.
            if (args.Length >= 2)//call from preset or patient manager
            {
                var server = "";

                if (args.Length >= 3)
                {
                    server = args[2];
                }
                if (args.Length >= 4)
                {
                    dbName = args[3];
                }

                // "(local)" in any letter case is replaced with this machine's name before
                // descriptions are matched.
                if (server.ToLower() == "(local)")
                {
                    server = Environment.MachineName;
                }

                if (!string.IsNullOrEmpty(server))
                {
                    // Exact server and database match, preferring the entry flagged IsDefault.
                    var dbDescription = Common.DbDescriptions.FirstOrDefault(item => item.ServerName == server && item.DatabaseName == dbName && item.IsDefault) ??
                                        Common.DbDescriptions.FirstOrDefault(item => item.ServerName == server && item.DatabaseName == dbName);

                    if (dbDescription == null)
                    {
                        // The fallback compares only the machine part of each stored server, so
                        // HOST matches a stored HOST\SQL01; if nothing matches either way,
                        // SelectedDbDescription becomes null.
                        dbDescription = Common.DbDescriptions.FirstOrDefault(item => GetMachineName(item.ServerName) == server && item.DatabaseName == dbName && item.IsDefault) ??
                                        Common.DbDescriptions.FirstOrDefault(item => GetMachineName(item.ServerName) == server && item.DatabaseName == dbName);
                    }

                    Common.SelectedDbDescription = dbDescription;
                }


                // Settings.Initialize runs here even when the server field is missing or empty.
                Settings.Initialize(server, dbName);

                // Credentials from the first two fields configure the file-transfer connection
                // before it is pinged.
                Settings.SVN.Password = args[1];
                Settings.SVN.Login = args[0];
                Settings.SVN.Port = "35357";
                Settings.SVN.Server = server.LastIndexOf(serverNameSeparator) > 0 ? server.Substring(0, server.LastIndexOf(serverNameSeparator)) : server;
                Settings.SVN.RootDir = Path.Combine(svnTempDir, Settings.SVN.Server, Settings.SVN.Login);

                string errorMessage;
                // A failed ping shows its message and returns null before any login is tried.
                if (!Settings.SVN.PingFileTransfer(out errorMessage))
                {
                    MessageBox.Show(errorMessage, "UO Server Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }

                // The second path exists only with seven or more fields, because the book id
                // always takes the last slot; only then are its quotes removed.
                if (args.Length >= 7)
                {
                    args[5] = args[5].Replace("\"", "");
                }

                // Path fields are read only with six or more fields; with five, the document keeps
                // its defaults.
                if (args.Length >= 6)
                {
                    var fileProperties = args[4].Split('\\');
                    var presetId = 0;

                    // Layout presetmanager\listId\presetId: a missing or non-numeric preset id
                    // stays 0 and marks the preset as a new template.
                    if (fileProperties[0].ToLower() == "presetmanager")
                    {
                        if (fileProperties.Length > 2)
                            int.TryParse(fileProperties[2], out presetId);
                        document.TemplateProperties.TxPresetId = presetId;

                        if (presetId == 0)
                            document.TemplateProperties.TxPresetName = "New Template";

                        // presetId is reset and reused for the list id in segment 1; TryParse
                        // would also set it to 0 on failure.
                        presetId = 0;
                        int.TryParse(fileProperties[1], out presetId);

                        document.TemplateProperties.PresetListId = presetId;
                    }

                    // OpenAsNew needs seven fields and either a patient path in field 4 or a
                    // second path naming a preset.
                    if (args.Length >= 7)
                    {
                        if (fileProperties[0].ToLower() == "patientmanager" || args[5].ToLower().StartsWith("presetmanager"))
                        {
                            document.OpenAsNew = true;
                        }
                    }

                    // Patient data comes from field 4, or from the second path when that path
                    // starts with patientmanager, in which case its segments replace the first
                    // ones.
                    if (fileProperties[0].ToLower() == "patientmanager" || (args.Length >= 7 && args[5].ToLower().StartsWith("patientmanager")))
                    {
                        if (args.Length >= 7 && args[5].ToLower().StartsWith("patientmanager"))
                        {
                            fileProperties = args[5].Split('\\');
                        }
                        long patientId;
                        var docId = 0;

                        // Segment layout: 1 patient id, 2 case id, 3 preset list type, 4 document
                        // id, 5 document name. At least five segments are needed, and six when the
                        // document id is non-zero; a failed numeric parse leaves 0.
                        int.TryParse(fileProperties[4], out docId);
                        document.DocumentProperties.TxDocId = docId;
                        long.TryParse(fileProperties[1], out patientId);

                        if (docId == 0)
                            document.DocumentProperties.TxDocName = "New Document";
                        else
                            document.DocumentProperties.TxDocName = fileProperties[5];

                        document.DocumentProperties.ClientId = patientId;
                        document.DocumentProperties.CaseId = fileProperties[2];
                        document.DocumentProperties.PresetListType = fileProperties[3];

                        var isNew = fileProperties[fileProperties.Length - 1] == "sp" || fileProperties[fileProperties.Length - 1] == "p";

                        if ((fileProperties[fileProperties.Length - 2] == "se" || fileProperties[fileProperties.Length - 2] == "e") && !isNew)
                            fileProperties[fileProperties.Length - 1] = fileProperties[fileProperties.Length - 1].Replace("^", "\\");

                        // The last field must be an integer, because Convert.ToInt32 throws on any
                        // other text.
                        document.DocumentProperties.TxBookID = Convert.ToInt32(args[args.Length - 1]);

                        // A creation date is looked up only for a new document (id 0) that has a
                        // book id.
                        if (document.DocumentProperties.TxBookID > 0 && docId == 0)
                            document.DocumentProperties.TxDocCreated = Common.GetBookDate(document.DocumentProperties.TxBookID);
                    }
                }

                // Logs in with the passed credentials; if that fails, the login dialog offers
                // another attempt, and cancelling it returns null.
                if (Settings.Login(args[0], args[1]))
                {
                    return document;
                }
                if (!Login())
                {
                    return null;
                }

                return document;
            }

            //server only
            if (!Login())
            {
                return null;
            }
            // A single field reaches this point without initializing Settings, so the login dialog
            // alone decides whether the empty document is returned.
            return document;
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes; DialogResult is a nullable bool, so only an
        /// explicit true counts as success.
        /// </summary>
        private static bool Login()
        {
            Window window = new LoginDialog();
            window.ShowDialog();
            return window.DialogResult == true;
        }


        /// <summary>
        /// Returns the text before the first backslash; a name without one is returned unchanged.
        /// </summary>
        private static string GetMachineName(string serverName)
        {
            return serverName.Split('\\')[0];
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Opens a document from arguments, or activates the window already showing an equal
        /// document; returns null whenever ParseArgs does.
        /// </summary>
        public static PelterelTextControlWindow Launch(string[] args, EditMode editMode = EditMode.Edit)
        {
            var document = ParseArgs(args);
            if (document == null)
                return null;

            // Without an Application.Current the lookup yields null, so a new window is created.
            var openedPelterelWindow = Application.Current?.Windows.OfType<PelterelTextControlWindow>().FirstOrDefault(item => item.MainViewModel.Document.Compare(document));
            if (openedPelterelWindow != null)
            {
                Common.WriteLog($"Bring to front window with title: {document.Title}");
                openedPelterelWindow.Activate();
                return openedPelterelWindow;
            }

            // View mode sends the read-only value; every other mode sends an empty string under
            // the same key.
            var model = new Dictionary<string, string>
            {
                { EditModeNameKey, editMode == EditMode.View ? ReadOnlyEditModeNameKey : string.Empty}
            };

            var res = new PelterelTextControlWindow(document, model);
            res.Show();

            return res;
        }

        public static bool CompareTextControlDataAndTextDocumentProperties(Dictionary<string, string> textControlDataProperties, TxDocument document)
        {
            // Keys whose values are non-empty are passed as the third argument, together with the
            // template properties for a template or the document properties otherwise.
            var bigFieldsNameList = textControlDataProperties.Where(item => !string.IsNullOrEmpty(item.Value)).Select(item => item.Key).ToArray();
            if (document.IsTemplate)
            {
                return DomainProxy.ComparePropertyDictionaries(textControlDataProperties, DomainProxy.ObjectToPropertiesDictionary(document.TemplateProperties), bigFieldsNameList);
            }

            return DomainProxy.ComparePropertyDictionaries(textControlDataProperties, DomainProxy.ObjectToPropertiesDictionary(document.DocumentProperties), bigFieldsNameList);
        }

        public static Dictionary<string, string> DocumentPropertiesToPropertiesDictionary(TxDocument document, Dictionary<string, string> controlDataDictionary)
        {
            // Document properties are added first, so on a duplicate key the document's value wins
            // and the control data value is dropped; a null control dictionary adds nothing.
            var res = document.IsTemplate ? DomainProxy.ObjectToPropertiesDictionary(document.TemplateProperties) : DomainProxy.ObjectToPropertiesDictionary(document.DocumentProperties);

            if (controlDataDictionary != null)
            {
                foreach (var item in controlDataDictionary)
                {
                    if (!res.ContainsKey(item.Key))
                    {
                        res.Add(item.Key, item.Value);
                    }
                }
            }
            return res;
        }
        #endregion

        #region IDomainRecipient Members

        /// <summary>
        /// Each recognized request replies to the sending domain under the same value name and
        /// transport id: null or true on success, a string on error, and a bool or an array for
        /// queries. An unrecognized name gets no reply.
        /// </summary>
        public void GetValueFromDomain(AppDomain domain, string valueName, object value, uint transportId)
        {
            switch (valueName)
            {
                case "RegisterEventDomain":
                    // The sender becomes EventDomain before its value is validated.
                    EventDomain = domain;
                    var registerProperties = value as Dictionary<string,string>;
                    if (registerProperties == null || !registerProperties.ContainsKey(ServerNameKey) || !registerProperties.ContainsKey(DatabaseNameKey))
                    {
                        SendValueToDomain(domain, valueName, "Register properties value is not valid", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }
                    // Preparation runs off the calling thread, and the null reply below goes out
                    // at once. A later error therefore arrives separately as a
                    // TextControlErrorEvent, sent to whatever EventDomain holds at that moment.
                    var task = new Task(() =>
                    {
                        var invalidSettingsErrorMessage = PreliminaryPreparation(registerProperties[ServerNameKey], registerProperties[DatabaseNameKey]);
                        if (!string.IsNullOrEmpty(invalidSettingsErrorMessage))
                        {
                            SendValueToDomain(EventDomain, TextControlErrorEventValueName, invalidSettingsErrorMessage, transportId);
                        }
                    });
                    task.Start();

                    SendValueToDomain(domain, valueName, null, transportId);
                    break;
                case "OpenTextControl":
                    var controlDataProperties = value as Dictionary<string, string>;
                    if (controlDataProperties == null || !controlDataProperties.ContainsKey(TxParamCallKey))
                    {
                        SendValueToDomain(domain, valueName, "Control Data properties value is not valid", transportId);
                        return;
                    }

                    // TxParamCall is wrapped as a single argument so that ParseArgs splits it on
                    // pipes; parsing, including any message box or login dialog, happens on the
                    // calling thread before the dispatcher is involved.
                    var args = new[] { controlDataProperties[TxParamCallKey] };
                    var document = ParseArgs(args);
                    if (document == null)
                    {
                        SendValueToDomain(domain, valueName, "TxParamCall value could not be parsed", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    // WPF windows must be created on the UI thread, so the work and the reply are
                    // queued to the dispatcher; BeginInvoke returns immediately and the reply is
                    // sent later.
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            var openedPelterelWindow = Application.Current?.Windows.OfType<PelterelTextControlWindow>().FirstOrDefault(item => item.MainViewModel.Document.Compare(document));
                            if (openedPelterelWindow == null)
                            {
                                var res = new PelterelTextControlWindow(document, controlDataProperties);

                                res.Show();
                                res.Activate();
                                SendValueToDomain(domain, valueName, null, transportId);
                            }
                            else
                            {
                                Common.WriteLog($"Bring to front window with title: {document.Title}");
                                openedPelterelWindow.Activate();
                                // When an equal document is already open, it is activated and the
                                // reply is a message naming the preset or document id instead of
                                // null.
                                var obj = document.IsTemplate
                                    ? $"Preset with Id={document.TemplateProperties.TxPresetId}"
                                    : $"Document with Id={document.DocumentProperties.TxDocId}";
                                var message = $"{obj} already opened";
                                SendValueToDomain(domain, valueName, message, transportId);
                            }
                        }));

                    break;
                case "IsDocumentOpen":
                    var isOpenDocumentProperties = value as Dictionary<string, string>;
                    if (isOpenDocumentProperties == null)
                    {
                        SendValueToDomain(domain, valueName, "documentProperties is incorrect", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // Matching compares the request's property dictionary with each
                            // window's document rather than parsing a TxDocument; the reply is
                            // true when a window matches.
                            var openedPelterelWindow = Application.Current?.Windows.OfType<PelterelTextControlWindow>().FirstOrDefault(item => CompareTextControlDataAndTextDocumentProperties(isOpenDocumentProperties, item.MainViewModel.Document));
                            SendValueToDomain(domain, valueName, openedPelterelWindow != null, transportId);
                        }));

                    break;
                case "BringToFront":
                    var bringToFrontDocumentProperties = value as Dictionary<string, string>;
                    if (bringToFrontDocumentProperties == null)
                    {
                        SendValueToDomain(domain, valueName, "documentProperties is incorrect", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            var openedPelterelWindow = Application.Current?.Windows.OfType<PelterelTextControlWindow>().FirstOrDefault(item => CompareTextControlDataAndTextDocumentProperties(bringToFrontDocumentProperties, item.MainViewModel.Document));
                            if (openedPelterelWindow != null)
                            {
                                openedPelterelWindow.Activate();
                            }
                            SendValueToDomain(domain, valueName, openedPelterelWindow != null, transportId);
                        }));

                    break;
                case "Print":
                    var printDocumentProperties = value as Dictionary<string, string>;
                    if (printDocumentProperties == null)
                    {
                        SendValueToDomain(domain, valueName, "print document properties is incorrect", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            var openedPelterelWindow = Application.Current?.Windows.OfType<PelterelTextControlWindow>().FirstOrDefault(item => CompareTextControlDataAndTextDocumentProperties(printDocumentProperties, item.MainViewModel.Document));
                            
                            if (openedPelterelWindow != null)
                            {
                                // Prints through the selected text control of the first matching
                                // window; the reply only says whether a window was found.
                                openedPelterelWindow.MainViewModel.SelectedTxTextControlViewModel.Print(); 
                            }
                            SendValueToDomain(domain, valueName, openedPelterelWindow != null, transportId);
                        }));

                    break;
                case "DefaultPrint":
                    var defaultPrintDocumentProperties = value as Dictionary<string, string>;
                    if (defaultPrintDocumentProperties == null || !defaultPrintDocumentProperties.ContainsKey(TxParamCallKey) || !defaultPrintDocumentProperties.ContainsKey(PrintFileNameKey))
                    {
                        SendValueToDomain(domain, valueName, "default print document properties is incorrect", transportId);
                        return;
                    }

                    var printedArgs = new[] { defaultPrintDocumentProperties[TxParamCallKey] };
                    // DefaultPrint parses its own document and prints it to the given file without
                    // opening a window.
                    var printedDocument = ParseArgs(printedArgs);
                    if (printedDocument == null)
                    {
                        SendValueToDomain(domain, valueName, "TxParamCall value could not be parsed", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            var printfileName = defaultPrintDocumentProperties[PrintFileNameKey];
                            var message = printedDocument.DefaultPrint(printfileName);
                            // Close runs after DefaultPrint returns; a non-null result is an error
                            // whose Message is sent back, and otherwise the reply is true.
                            printedDocument.Close();
                            if (message != null)
                            {
                                SendValueToDomain(domain, valueName, message.Message, transportId);
                            }
                            else
                            {
                                SendValueToDomain(domain, valueName, true, transportId);
                            }
                        }));

                    break;
                case "GetListOfOpenDocuments":
                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // Builds one dictionary per window, merging document properties with
                            // that window's control data; if Application.Current has become null,
                            // null is sent.
                            var openWindowsProperties = Application.Current?.Windows.OfType<PelterelTextControlWindow>().Select(item => DocumentPropertiesToPropertiesDictionary(item.MainViewModel.Document, item.MainViewModel.ControlDataProperties)).ToArray();
                            SendValueToDomain(domain, valueName, openWindowsProperties, transportId);
                        }));
                    break;
                case "GetListOfDirtyDocuments":
                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // Works like the open-document list, but keeps only windows whose
                            // selected text control reports a dirty document.
                            var openWindowsProperties = Application.Current?.Windows.OfType<PelterelTextControlWindow>().Where(item => item.MainViewModel.SelectedTxTextControlViewModel.IsDocumentDirty).Select(item => DocumentPropertiesToPropertiesDictionary(item.MainViewModel.Document, item.MainViewModel.ControlDataProperties)).ToArray();
                            SendValueToDomain(domain, valueName, openWindowsProperties, transportId);
                        }));
                    break;
                case "ConvertToPdf":
                    var convertToPdfProperties = value as Dictionary<string, string>;
                    if (convertToPdfProperties == null || !convertToPdfProperties.ContainsKey(TxParamCallKey) || !convertToPdfProperties.ContainsKey(DestinationPathKey) || !convertToPdfProperties.ContainsKey(DestinationFileNameKey))
                    {
                        SendValueToDomain(domain, valueName, "convert To Pdf properties value is not valid", transportId);
                        return;
                    }

                    var pdfArgs = new[] { convertToPdfProperties[TxParamCallKey] };
                    var conversionDocument = ParseArgs(pdfArgs);
                    if (conversionDocument == null)
                    {
                        SendValueToDomain(domain, valueName, "TxParamCall value could not be parsed", transportId);
                        return;
                    }

                    if (Application.Current == null)
                    {
                        SendValueToDomain(domain, valueName, "Application is not started", transportId);
                        return;
                    }

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // Converts the parsed document, without a window, to the destination
                            // path and file name, then closes it; the reply follows the
                            // DefaultPrint convention.
                            var message = conversionDocument.ConvertToPdf(convertToPdfProperties[DestinationPathKey], convertToPdfProperties[DestinationFileNameKey]);
                            conversionDocument.Close();
                            if (message != null)
                            {
                                SendValueToDomain(domain, valueName, message.Message, transportId);
                            }
                            else
                            {
                                SendValueToDomain(domain, valueName, true, transportId);
                            }
                        }));

                    break;
            }
        }

        public void SendValueToDomain(AppDomain domain,string valueName, object value, uint transportId)
        {
            // DoCallBack runs the transport's SendValue inside the target domain and blocks until
            // it returns; the transport id received with a request is passed back unchanged.
            var transport = new CrossDomainTransport(valueName, value, transportId);
            domain.DoCallBack(new CrossAppDomainDelegate(transport.SendValue));
        }
        #endregion
    }
}
