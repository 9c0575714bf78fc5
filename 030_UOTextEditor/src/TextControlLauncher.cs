using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using CrossDomainCommunication;

namespace UOTextEditor
{
    /// <summary>
    /// Defines a launcher of the Pelterel TextControl client application. 
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A882A831-A751-4A59-AAA4-5C264BA4D0E3")]
    [ProgId("UOTextEditor.TextControlLauncher")]
    [ComSourceInterfaces(typeof(IControlEvents))]
    public class TextControlLauncher : ITextControlLauncher, IDomainRecipient
    {
        /// <summary>
        /// Name of the Pelterel TextControl clint application.
        /// </summary>
        private const string appName = "RenveBex.exe";

        /// <summary>
        /// Name of the Pelterel TextControl clint application configuration file.
        /// </summary>
        private const string appConfigFile = appName + ".config";

        /// <summary>
        /// The name of the "register domain" value to transmit.
        /// </summary>
        private const string RegisterEventDomainValueName = "RegisterEventDomain";

        /// <summary>
        /// The name of the "open TextControl document" value to transmit.
        /// </summary>
        private const string OpenTextControlValueName = "OpenTextControl";

        /// <summary>
        /// The name of the "is document open" value to transmit.
        /// </summary>
        private const string IsDocumentOpenValueName = "IsDocumentOpen";

        /// <summary>
        /// The name of the "bring document to front" value to transmit.
        /// </summary>
        private const string BringToFrontValueName = "BringToFront";

        /// <summary>
        /// The name of the "print document" value to transmit.
        /// </summary>
        private const string PrintValueName = "Print";

        /// <summary>
        /// The name of the "get list of open documents" value to transmit.
        /// </summary>
        private const string GetListOfOpenDocumentsValueName = "GetListOfOpenDocuments";

        /// <summary>
        /// The name of the "get list of dirty documents" value to transmit.
        /// </summary>
        private const string GetListOfDirtyDocumentsValueName = "GetListOfDirtyDocuments";

        /// <summary>
        /// The name of the "convert to PDF" value to transmit.
        /// </summary>
        private const string ConvertToPdfValueName = "ConvertToPdf";

        /// <summary>
        /// The name of the "default print" value to transmit.
        /// </summary>
        private const string DefaultPrintValueName = "DefaultPrint";

        /// <summary>
        /// The name of the "close document" event value.
        /// </summary>
        private const string CloseTextControlEventValueName = "CloseTextControlEvent";

        /// <summary>
        /// The name of the "save document" value.
        /// </summary>
        private const string SaveTextControlEventValueName = "SaveTextControlEvent";

        /// <summary>
        /// The name of the "TextControl error" value.
        /// </summary>
        private const string TextControlErrorEventValueName = "TextControlErrorEvent";

        /// <summary>
        /// The delay in ms that the application is waiting before sending "RegisterEventDomain" value.
        /// </summary>
        private const int delayBeforeRegisterDomain = 1000;

        /// <summary>
        /// The waiting time before a response value from the Pelterel TextControl client application.
        /// If the time period is expired the transport reports an error 
        /// and no response value is returned.
        /// </summary>
        private const int waitingTime = 8000;

        /// <summary>
        /// The name of the application server.
        /// Is used to build contexts for the transmitted documents.
        /// </summary>
        private string serverName;

        /// <summary>
        /// The name of the database.
        /// Is used to build contexts for the transmitted documents.
        /// </summary>
        private string dbName;

        /// <summary>
        /// The full path to the launcher application.
        /// </summary>
        private string launcherPath;

        /// <summary>
        /// The des application domain.
        /// </summary>
        private AppDomain textControlDomain;

        /// <summary>
        /// An event that is invoked after a user closes a TextControl document.
        /// </summary>
        public event CloseTextControlHandler CloseTextControlEvent;

        /// <summary>
        /// An event that is invoked after a user saves a TextControl document.
        /// </summary>
        public event SaveTextControlHandler SaveTextControlEvent;

        /// <summary>
        /// An event that is invoked when errors happen in the launcher.
        /// The errors may happen when a user opens a TextControl document becouse 
        /// an inappropriate file type or an erroneos data stream. 
        /// </summary>
        public event TextControlErrorHandler TextControlErrorEvent;

        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        public TextControlLauncher() : base()
        {
            // Set a connection to the client application. 
            DomainProxy.DomainRecipient = this;

            // Set a delegate to the transport manager to call after an error has occcured when a value has been transmitted.
            TransportManager.ErrorAction = (message) => RaiseTextControlErrorEvent("SendValueToTextControl", message);
        }

        /// <summary>
        /// Starts the Pelterel TextControl client application.
        /// </summary>
        /// <returns>The error if started unsuccessfully</returns>
        private Exception StartTextControlApplication()
        {
            // The worker thread assigns this captured variable. The check below only sees an
            // ExecuteAssembly failure that happens within the delay.
            Exception error = null;
            bool delayPassed = false;
            object sync = new object();
            Thread thread = new Thread(() =>
            {
                // Using "entry point" context for detecting launching from the current domain.
                string[] commandLineProperties = { "CrossDomain" };
                // ExecuteAssembly blocks for as long as the client application runs, so this
                // thread stays alive while the editor is open.
                try
                {
                    // The single "CrossDomain" argument tells the client that it was started from
                    // this domain and not as a standalone process.
                    this.textControlDomain.ExecuteAssembly(Path.Combine(this.launcherPath, appName), commandLineProperties);
                }
                catch (Exception e)
                {
                    // An exception raised within the delay is stored here; one raised after the
                    // delay has passed is reported through the error event.
                    lock (sync)
                    {
                        if (!delayPassed)
                        {
                            error = e;
                            return;
                        }
                    }
                    RaiseTextControlErrorEvent("StartTextControlApplication", e.Message);
                }
            });

            // Nessesary for TextControl
            thread.SetApartmentState(ApartmentState.STA);
            // The thread is started after the apartment state is set, because SetApartmentState
            // throws once a thread is running.
            thread.Start();

            // Delay to make time the client application settle down.
            Thread.Sleep(TextControlLauncher.delayBeforeRegisterDomain);
            lock (sync)
            {
                delayPassed = true;
            }

            // Registration is attempted only when no start error has been seen so far. A client
            // that is still loading after 1000 ms can make the registration time out after another
            // 8000 ms.
            if (error == null)
            {
                // These are the ServerName and DatabaseName supplied to Initialise, sent under
                // those exact key names.
                var properties = new Dictionary<string, string>
                {
                    {"ServerName", this.serverName},
                    {"DatabaseName", this.dbName}
                };

                // Register this application domain in the client's one. 
                // The client will contact this launcher after any action of a user considering a TextControl document.
                string response = TransportManager.SendValue(RegisterEventDomainValueName, properties, waitingTime) as string;
                // For registration, a non-empty string reply is an error message; null or an empty
                // string means success. A timeout also returns null here, so a timed-out
                // registration counts as success.
                if (!String.IsNullOrEmpty(response))
                {
                    error = new Exception(response);
                }
            }
            return error;
        }

        /// <summary>
        /// Converts properties values dictionary  to the TextControlData.
        /// </summary>
        /// <param name="properties">Properties values dictionary</param>
        /// <returns>The text control data</returns>
        private TextControlData PropertiesDictionaryToControlData(Dictionary<string, string> properties)
        {
            // Keys that have no matching case are ignored. Absent keys leave the property null, or
            // DateTime.MinValue for the dates.
            TextControlData textControlData = new TextControlData();
            // If a key appears more than once in the sequence, the last occurrence wins. A null
            // dictionary throws here.
            foreach (KeyValuePair<string, string> keyValuePair in properties)
            {
                switch (keyValuePair.Key)
                {
                    case "UserName":
                        textControlData.UserName = keyValuePair.Value;
                        break;

                    case "UserPassword":
                        textControlData.UserPassword = keyValuePair.Value;
                        break;

                    case "ServerName":
                        textControlData.ServerName = keyValuePair.Value;
                        break;

                    case "DbName":
                        textControlData.DbName = keyValuePair.Value;
                        break;

                    case "CalledFromName":
                        textControlData.CalledFromName = keyValuePair.Value;
                        break;

                    case "TxParamCall":
                        textControlData.TxParamCall = keyValuePair.Value;
                        break;

                    case "InTabLoaded":
                        textControlData.InTabLoaded = keyValuePair.Value;
                        break;

                    case "TxDocId":
                        textControlData.TxDocId = keyValuePair.Value;
                        break;

                    case "CaseId":
                        textControlData.CaseId = keyValuePair.Value;
                        break;

                    case "TxDocName":
                        textControlData.TxDocName = keyValuePair.Value;
                        break;

                    case "TxDocCreated":
                        // The dates arrive as strings and are parsed with the current culture. An
                        // unparsable value leaves the date at its default.
                        if (DateTime.TryParse(keyValuePair.Value, out DateTime txDocCreated))
                        {
                            textControlData.TxDocCreatedDate = txDocCreated;
                        }
                        break;

                    case "TxDocSentDate":
                        if (DateTime.TryParse(keyValuePair.Value, out DateTime txDocSentDate))
                        {
                            textControlData.TxDocSentDate = txDocSentDate;
                        }
                        break;

                    case "TxDocReplyDate":
                        if (DateTime.TryParse(keyValuePair.Value, out DateTime txDocReplyDate))
                        {
                            textControlData.TxDocReplyDate = txDocReplyDate;
                        }
                        break;

                    case "TxDocMemo":
                        textControlData.TxDocMemo = keyValuePair.Value;
                        break;

                    case "TxStaffId":
                        textControlData.TxStaffId = keyValuePair.Value;
                        break;

                    case "TxStatus":
                        textControlData.TxStatus = keyValuePair.Value;
                        break;

                    case "ClientId":
                        textControlData.ClientId = keyValuePair.Value;
                        break;

                    // The incoming key is "TxBookID" with a capital D, unlike the property name.
                    case "TxBookID":
                        textControlData.TxBookId = keyValuePair.Value;
                        break;

                    case "TxPresetId":
                        textControlData.TxPresetId = keyValuePair.Value;
                        break;

                    case "Status":
                        textControlData.Status = keyValuePair.Value;
                        break;

                    case "TxPresetName":
                        textControlData.TxPresetName = keyValuePair.Value;
                        break;

                    case "TxDescription":
                        textControlData.TxDescription = keyValuePair.Value;
                        break;

                    case "PresetListId":
                        textControlData.PresetListId = keyValuePair.Value;
                        break;

                    case "EditMode":
                        textControlData.EditMode = keyValuePair.Value;
                        break;
                }
            }

            return textControlData;
        }

        /// <summary>
        /// Converts TextControlData to the properties values dictionary.
        /// </summary>
        /// <param name="textControlData">Text control data</param>
        /// <returns>Properties values dictionary</returns>
        private Dictionary<string, string> ControlDataToPropertiesDictionary(TextControlData textControlData)
        {
            // The date properties are removed, presumably because DateTime values would be
            // rendered as strings in a culture-dependent way.
            var properties = DomainProxy.ObjectToPropertiesDictionary(textControlData);

            // Delete date properties.
            properties.Remove("TxDocCreatedDate");
            properties.Remove("TxDocSentDate");
            properties.Remove("TxDocReplyDate");

            return properties;
        }

        /// <summary>
        /// Initialises the launcher.
        /// </summary>
        /// <param name="launcherPath">The full path to the launcher application</param>
        /// <param name="serverName">The name of the application server</param>
        /// <param name="dbName">Name of the database</param>
        /// <returns>True, if the initialisation has happened sucessfully</returns>
        public bool Initialise(string launcherPath, string serverName, string dbName)
        {
            // The three values are stored before StartTextControlApplication runs, because it
            // reads them.
            this.launcherPath = launcherPath;
            this.serverName = serverName;
            this.dbName = dbName;

            // Create textControlDomain for Pelterel TextControl application.
            this.textControlDomain = CreateDomain(launcherPath);

            // Start the Pelterel TextControl application.
            Exception exception = StartTextControlApplication();

            if (exception == null)
            {
                return true;
            }
            else
            {
                // The same message is both raised as an event and signalled through the false
                // return value.
                RaiseTextControlErrorEvent("Initialise", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to open a text file.
        /// </summary>
        /// <param name="data">The source control data from the dependent application</param> 
        /// <returns>Result: 0 - succeeded, -1 - an error occured</returns> 
        public int OpenTxControlDoc(TextControlData data)
        {
            // Unlike the other requests, this sends the full property set including the dates,
            // converted by DomainProxy.
            var properties = DomainProxy.ObjectToPropertiesDictionary(data);

            object result = TransportManager.SendValue(TextControlLauncher.OpenTextControlValueName, properties, TextControlLauncher.waitingTime);
            // Null means success, and that includes a timeout. Any non-null reply is treated as an
            // error message.
            if (result == null)
            {
                return 0;
            }
            else
            {
                // A non-string reply becomes null through as string, so the event can carry a null
                // message.
                RaiseTextControlErrorEvent(OpenTextControlValueName, result as string);
                return -1;
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to open a text file.
        /// </summary>
        /// <param name="data">The source control data from the dependent application</param> 
        /// <returns>Result: 0 - succeeded, -1 - an error occured</returns> 
        public int NewTxControlDoc(TextControlData data)
        {
            var properties = DomainProxy.ObjectToPropertiesDictionary(data);

            // This sends the same "OpenTextControl" request as OpenTxControlDoc, so opening and
            // creating a document share one client command.
            object result = TransportManager.SendValue(TextControlLauncher.OpenTextControlValueName, properties, TextControlLauncher.waitingTime);
            if (result == null)
            {
                return 0;
            }
            else
            {
                RaiseTextControlErrorEvent(OpenTextControlValueName, result as string);
                return -1;
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to check out if the document is already open.
        /// </summary>
        /// <param name="data">The source TextControlData from the dependent application</param> 
        /// <returns>The result: true - is already open, otherwise false</returns>
        public bool IsDocumentOpen(TextControlData data)
        {
            // The dates are stripped before sending; the document is identified by the remaining
            // string properties.
            var properties = ControlDataToPropertiesDictionary(data);

            object result = TransportManager.SendValue(TextControlLauncher.IsDocumentOpenValueName, properties, TextControlLauncher.waitingTime);
            // A string reply is an error message. Any other reply counts as true only when it is a
            // boxed true.
            if (result is string)
            {
                RaiseTextControlErrorEvent(IsDocumentOpenValueName, (string)result);
                return false;
            }
            else
            {
                // A timeout (null) or a reply of any other type yields false without raising an
                // error event.
                return (result as bool? == true);
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to bring a document to front.
        /// </summary>
        /// <param name="data">The source TextControlData from a dependent application</param> 
        /// <returns>The result: true - has brought to front, otherwise false</returns>
        public bool BringDocumentToFront(TextControlData data)
        {
            var properties = ControlDataToPropertiesDictionary(data);

            object result = TransportManager.SendValue(TextControlLauncher.BringToFrontValueName, properties, TextControlLauncher.waitingTime);
            if (result is string)
            {
                RaiseTextControlErrorEvent(BringToFrontValueName, (string)result);
                return false;
            }
            else
            {
                return (result as bool? == true);
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to print out the opened document.
        /// </summary>
        /// <param name="data">The source TextControlData from the dependent application</param> 
        /// <returns>The result: true - the action succeeded, otherwise false</returns>
        public bool PrintTxFile(TextControlData data)
        {
            var properties = ControlDataToPropertiesDictionary(data);

            object result = TransportManager.SendValue(TextControlLauncher.PrintValueName, properties, TextControlLauncher.waitingTime);
            if (result is string)
            {
                RaiseTextControlErrorEvent(PrintValueName, (string)result);
                return false;
            }
            else
            {
                return (result as bool? == true);
            }
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to print out the opened document.
        /// </summary>
        /// <param name="data">The source control data from the dependent application</param> 
        /// <param name="printFileName">The name of the print file</param>
        /// <returns>The result: true - the action succeeded, otherwise false</returns>
        public bool DefaultPrint(TextControlData data, string printFileName)
        {
            var properties = ControlDataToPropertiesDictionary(data);
            // Add throws ArgumentException if the serialized data already contains a
            // "PrintFileName" key.
            properties.Add("PrintFileName", printFileName);

            object result = TransportManager.SendValue(TextControlLauncher.DefaultPrintValueName, properties, TextControlLauncher.waitingTime);
            if (result is string)
            {
                RaiseTextControlErrorEvent(DefaultPrintValueName, (string)result);
                return false;
            }
            else
            {
                return (result as bool? == true);
            }
        }

        /// <summary>
        /// Gets the opened documents as a ControlData array from the Pelterel TextCotrol application.
        /// </summary>
        /// <returns>The array</returns>
        public TextControlData[] GetListOfOpenDocuments()
        {
            // The request carries no payload.
            object result = TransportManager.SendValue(TextControlLauncher.GetListOfOpenDocumentsValueName, null, TextControlLauncher.waitingTime);
            if (result is string)
            {
                RaiseTextControlErrorEvent(GetListOfOpenDocumentsValueName, (string)result);
                return null;
            }

            // Only a Dictionary<string, string>[] is accepted; any other reply type, including
            // null from a timeout, is reported as invalid.
            var properties = result as Dictionary<string, string>[];
            if (properties == null)
            {
                RaiseTextControlErrorEvent(GetListOfOpenDocumentsValueName, "Response is not valid");
                return null;
            }

            // Every dictionary in the array becomes one TextControlData, in the same order.
            return properties.Select(item => PropertiesDictionaryToControlData(item)).ToArray();
        }

        /// <summary>
        /// Gets the dirty documents as a ControlData array from the Pelterel TextCotrol application.
        /// </summary>
        /// <returns>The array</returns>
        public TextControlData[] GetListOfDirtyDocuments()
        {
            object result = TransportManager.SendValue(TextControlLauncher.GetListOfDirtyDocumentsValueName, null, TextControlLauncher.waitingTime);
            if (result is string)
            {
                RaiseTextControlErrorEvent(GetListOfDirtyDocumentsValueName, (string)result);
                return null;
            }

            var properties = result as Dictionary<string, string>[];
            if (properties == null)
            {
                RaiseTextControlErrorEvent(GetListOfDirtyDocumentsValueName, "Response is not valid");
                return null;
            }
            return properties.Select(item => PropertiesDictionaryToControlData(item)).ToArray();
        }

        /// <summary>
        /// Gets a properties dictionary for a dependent application,
        /// and sends it to the Pelterel TextControl application to convert a TX file to the PDF format .
        /// </summary>
        /// <param name="data">The source TextControlData from a dependent application</param> 
        /// <param name="destinationPath">The destination path of the PDF file</param>
        /// <param name="destinationFileName">The name of the PDF file without extension</param>
        /// <returns>The result: true - the action succeeded, otherwise false</returns>
        public bool ConvertToPdf(TextControlData data, string destinationPath, string destinationFileName)
        {
            var properties = ControlDataToPropertiesDictionary(data);
            // Add throws if the properties already contain "DestinationPath" or
            // "DestinationFileName".
            properties.Add("DestinationPath", destinationPath);
            properties.Add("DestinationFileName", destinationFileName);

            object result = TransportManager.SendValue(TextControlLauncher.ConvertToPdfValueName, properties, TextControlLauncher.waitingTime);
            // This string test is equivalent to the is string checks used in the other methods.
            if (result as string != null)
            {
                RaiseTextControlErrorEvent(ConvertToPdfValueName, (string)result);
                return false;
            }
            else
            {
                return (result as bool? == true);
            }
        }

        /// <summary>
        /// Creates a application domain to load the TextControl application to.
        /// </summary>
        /// <param name="path">Application's directory path</param>
        /// <returns>The created application domain</returns>
        private AppDomain CreateDomain(string path)
        {
            // The config file is taken from the launcher directory, so the client domain runs with
            // its own configuration and not the host's.
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = path,
                ConfigurationFile = Path.Combine(path, appConfigFile)
            };

            // A null evidence argument means the new domain gets the evidence of the current
            // domain.
            var textControlDomain = AppDomain.CreateDomain("PelterelTextControl", null, setup);

            // Set the destination application domain to this one for all transports.
            TransportManager.DestinationDomain = textControlDomain;

            return textControlDomain;
        }

        /// <summary>
        /// Receives a value from the Pelterel TextControl application 
        /// from a different application domain.
        /// </summary>
        /// <param name="domain">Source application domain</param>
        /// <param name="valueName">The value name</param>
        /// <param name="value">The value itself</param>
        /// <param name="transportId">Id of the transport transmitting the message.</param>
        public void GetValueFromDomain(AppDomain domain, string valueName, object value, uint transportId)
        {
            // Event names are dispatched here. Every other name is treated as a reply to a pending
            // request and routed by transportId.
            switch (valueName)
            {
                case SaveTextControlEventValueName:
                    // Invoke the event "SaveTextControlEvent".
                    if (value is Dictionary<string, string> properties)
                    {
                        RaiseSaveTextControlEvent(PropertiesDictionaryToControlData(properties));
                    }
                    else
                    {
                        // A malformed event payload is reported through the error event and never
                        // reaches the save subscribers.
                        RaiseTextControlErrorEvent(SaveTextControlEventValueName, "DocumentProperties is incorrect");
                    }
                    break;

                case CloseTextControlEventValueName:
                    // Invoke the event "CloseTextControlEvent".
                    if (value is Dictionary<string, string> closeProperties)
                    {
                        RaiseCloseTextControlEvent(PropertiesDictionaryToControlData(closeProperties));
                    }
                    else
                    {
                        RaiseTextControlErrorEvent(CloseTextControlEventValueName, "DocumentProperties is incorrect");
                    }
                    break;

                case TextControlErrorEventValueName:
                    // Invoke the event "TextControlErrorEvent".
                    RaiseTextControlErrorEvent(valueName, value as string);
                    break;

                default:
                    // Pass the value to the transport manager and awake it's waiting handle.
                    TransportManager.GetValue(value, transportId);
                    break;
            }
        }

        /// <summary>
        /// Invokes the close TextControl event.
        /// </summary>
        /// <param name="controlData">The document close control data</param>
        public void RaiseCloseTextControlEvent(TextControlData controlData)
        {
            CloseTextControlEvent?.Invoke(controlData);
        }

        /// <summary>
        /// Invokes the save TextControl event.
        /// </summary>
        /// <param name="controlData">The document save control data</param>
        public void RaiseSaveTextControlEvent(TextControlData controlData)
        {
            SaveTextControlEvent?.Invoke(controlData);
        }
        
        /// <summary>
        /// Invokes the error TextControl event.
        /// </summary>
        /// <param name="component">The component the error belongs to</param> 
        /// <param name="message">An error message</param> 
        public void RaiseTextControlErrorEvent(string component, string message)
        {
            TextControlErrorEvent?.Invoke(component, message);
        }
    }
}
