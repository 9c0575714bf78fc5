/*
 * Submits Chiro/Physio invoices, nullifications and predeterminations through one eClaimsAPI Api
 * instance and turns the replies into result objects. The constructor sets up the Api and selects
 * its server, throwing on any nonzero code. Each Send method runs one sequence on that shared
 * instance: the request writes its document into the Api, which finalizes it into XML. That XML
 * may be saved, is sent, and the reply is loaded back for the result to read and may also be
 * saved. Each Restore method instead finds a saved reply by the message id it acknowledges and
 * reads it the same way. Failures are caught per call and returned inside the result.
 */
using eClaimsAPI;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UniversalInfrastructure;
using UniversalInfrastructure.Communication.EClaimsProcess;
using UniversalInfrastructure.ConfigurationModel;

namespace EClaimsLib
{
    /// <summary>
    /// All public calls share _telusApi. Each call loads its own request or response into it and
    /// reads back before returning, so the steps of one call must not be interleaved with another's
    /// on the same instance.
    /// </summary>
    public class EClaimManager
    {
        /// <summary>
        /// All messages go to the logger named "EClaims", so log routing rules must target that
        /// name.
        /// </summary>
        private static readonly NLog.Logger Log = LogManager.GetLogger("EClaims");

        #region Fields and constants
        /// <summary>
        /// Together these four names describe the element path acknowledgement/targetMessage/id and
        /// its root attribute, which FindResponseDocument uses to recognise the message id a saved
        /// reply acknowledges.
        /// </summary>
        const string requestElementName = "acknowledgement";
        const string requestMessageElementName = "targetMessage";
        const string requestMessageIdElementName = "id";
        const string requestMessageIdElementAttribute = "root";
        /// <summary>
        /// ffff gives four fractional-second digits and zzz the UTC offset such as +05:00, whose
        /// colon FormatDateTime strips. The field is public and static, so changing it affects
        /// every caller in the process.
        /// </summary>
        public static string DateTimeFormat = "yyyyMMddHHmmss.ffffzzz";
        public static string DateFormat = "yyyyMMdd";
        /// <summary>
        /// Appended after trailing backslashes are trimmed, so a configured path with or without a
        /// final backslash gets exactly one separator: C:\Sdk\ and C:\Sdk both become
        /// C:\Sdk_Prior\.
        /// </summary>
        private const string priorSuffix = @"_Prior\";
        #endregion

        /// <summary>
        /// Format DateTime struct like CCYYMMDDhhmmss to serialize as HL7 datetime type
        /// </summary>
        public static string FormatDateTime(DateTime dt)
        {
            // Only the offset produced by zzz contains a colon, so Replace turns an offset of
            // -05:00 into -0500 and leaves the rest untouched. The result is 14 date-time digits,
            // a dot, four fraction digits and the offset.
            return dt.ToString(DateTimeFormat).Replace(":", "");
        }

        /// <summary>
        /// Any failure throws after a Fatal log entry. _telusApi is assigned only once both Init
        /// and setServer have returned 0, so no instance exists with a partly set up Api.
        /// </summary>
        public EClaimManager(string clientMachineName)
        {
            this.ClientMachineName = clientMachineName;

            // The configured SDK path decides where the Api looks for its files. An empty value
            // falls back to the process working directory, with no suffix added.
            string baseFolderPath = ServerConfiguration.CurrConfig.TelusApiConfigPath;

            if (string.IsNullOrEmpty(baseFolderPath))
            {
                // The default location of BaseFolder is the current directory
                baseFolderPath = Environment.CurrentDirectory;
            }
            else
            {
                // add "_Prior\" to address old EClaimSdks
                baseFolderPath = baseFolderPath.TrimEnd(new char[] { '\\' }) + priorSuffix;
            }
            // Built locally and stored in _telusApi only after every check below succeeds.
            Api BaseEClaimsSdk = new Api()
          ;
            // initialisation
            long result = Init(BaseEClaimsSdk, baseFolderPath);

            // Init returns the first nonzero code from its chain of setup calls; getLastError
            // gives the Api's own text for it.
            if (result != 0)
            {
                string err = string.Format("Failed to initialize eClaimApi. ErrorCode {0} : {1}", result, BaseEClaimsSdk.getLastError());
                Log.Fatal(err);
                throw new Exception(err);
            }

            // Setting TELUS server - to connect to TELUS server
            result = BaseEClaimsSdk.setServer("TELUS");

            // Any nonzero result counts as failure here, unlike CheckErrorCode, which rejects only
            // negative codes. The code is narrowed to int because getErrorDesc takes an int by
            // reference.
            if (result != 0)
            {
                int code = (int)result;
                string err = "Error while calling setServer(). " +
                BaseEClaimsSdk.getLastError() +
                ", " + BaseEClaimsSdk.getErrorDesc(ref code);
                Log.Fatal(err);
                throw new Exception(err);
            }

            _telusApi = BaseEClaimsSdk;
        }

        public string ClientMachineName { get; private set; }


        /// <summary>
        /// Set once by the constructor and used by every Send and Restore call.
        /// </summary>
        private readonly Api._Api _telusApi;


        /// <summary>
        /// Domain, territory and base folder are set first. Then logger, messaging, transmitter and
        /// queuing are each created, initialised against the Api and the config location, and
        /// attached. The first nonzero code is returned at once and later steps are skipped; 0
        /// means every step succeeded. The initialized flag is set after messaging is attached but
        /// before transmitter and queuing, so a failure in those later steps returns with the flag
        /// already set.
        /// </summary>
        private long Init(eClaimsAPI.Api api, string sdkBaseFolderPath)
        {
            Log.Debug("New com free initialization started");

            long baseRet = api.setDomain("Obdevia");

            if (baseRet != 0)
                return baseRet;

            baseRet = api.setTerritory("ECLAIMS");

            if (baseRet != 0)
                return baseRet;

            baseRet = api.setBaseFolder(sdkBaseFolderPath);

            if (baseRet != 0)
                return baseRet;

            ILogging logger = new eClaimsAPI.Logger();

            // With a base folder of C:\Sdk_Prior\ this is that folder combined with
            // Api.CONFIG_LOCATION. The same path is handed to the logger, messaging, transmitter
            // and queuing init calls.
            string api_path = Path.Combine(sdkBaseFolderPath, Api.CONFIG_LOCATION);

            // The Api is passed by reference to each component's init, and each component is
            // attached only after its own init returns 0.
            baseRet = logger.init(ref api, api_path);

            if (baseRet != 0)
                return baseRet;

            api.setLogger(ref logger);

            IMessaging messaging = new eClaimsAPI.MessagingHL7();

            baseRet = messaging.init(ref api, api_path, "ECLAIMS", "Obdevia");

            if (baseRet != 0)
                return baseRet;

            api.setMessaging(messaging);

            api.setInitialized(true);

            //Initialize transmitter 
            ITransmitter transmitter = new eClaimsAPI.Transmitter();

            baseRet = transmitter.init(ref api, api_path, "ECLAIMS", "Obdevia");

            if (baseRet != 0)
                return baseRet;

            api.setTransmitter(transmitter);

            // queueing manager
            IQueuing queuingManager = new Queuing();

            baseRet = queuingManager.init(ref api, api_path);

            if (baseRet != 0)
                return baseRet;

            api.setQueuing(queuingManager);

            return 0;
        }

        /// <summary>
        /// Negative codes are failures and are logged at Error level with the Api's last error and
        /// the description for the code. Zero and positive codes get "OK" appended and are logged
        /// at Debug. The formatted text is returned either way.
        /// </summary>
        private string LogActionOutcome(string msg, int errorCode)
        {
            string retVal = "";
            if (errorCode < 0)
            {
                retVal = string.Format("{0}. Error = {1}, Desc = {2}", msg, _telusApi.getLastError(), _telusApi.getErrorDesc(ref errorCode));
                Log.Error(retVal);
            }
            else
            {
                retVal = msg + "    OK";
                Log.Debug(retVal);
            }
            return retVal;
        }


        /// <summary>
        /// Always returns a result. It is either read from the server reply or, if any step throws,
        /// carries one error entry of type E plus the invoice's message and event identifiers.
        /// </summary>
        public ResultChiroPhysio SendChiroPhysioRequest(RequestChiroPhysio invoice)
        {
            ResultChiroPhysio result = new ResultChiroPhysio();
            try
            {
                Log.Debug("Sending Chiro/Physio Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                // Writes the invoice into the Api along with the provider credentials from the
                // same TD block. finalizeRequest turns that into XML, so CreateDocument must come
                // first.
                invoice.CreateDocument(_telusApi, invoice.TD.ProviderUserName, invoice.TD.ProviderPassword, invoice.TD.ProviderLicense);
                Log.Debug("Document created. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Finilize will create XML request
                CheckErrorCode(_telusApi.finalizeRequest());
                // Get the XML request from API
                Log.Debug("Xml request is formed. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                string xmlRequest = _telusApi.getRequest();
                // Write the request to import folder
                string eClaimFile = ServerConfiguration.CurrConfig.ChiroPhysioRequestPath;
                // An empty configured folder disables the copy. Otherwise the folder is created if
                // missing and the request is saved as "<machine> <message id>.xml", overwriting
                // any file of that name.
                if (!String.IsNullOrEmpty(eClaimFile))
                {
                    if (!Directory.Exists(eClaimFile))
                    {
                        Directory.CreateDirectory(eClaimFile);
                    }
                    string filename = Path.Combine(eClaimFile, ClientMachineName + " " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, xmlRequest);
                }
                // Send the XML request
                Log.Debug("Sending request to TELUS server. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT + ")");
                // A negative send code throws through CheckErrorCode, skipping all response
                // handling and landing in the catch below.
                CheckErrorCode(_telusApi.send(xmlRequest));
                // The reply is taken from the Api, loaded back into it and then read by the result
                // object. That order matters because ReadDocument reads whatever document the Api
                // currently holds.
                Log.Debug("Received response from TELUS server. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                // Get the response 
                string response = _telusApi.getResponse();
                // Load response into API 
                _telusApi.loadResponse(response);

                // Read the document loaded into API
                result.ReadDocument(_telusApi);
                Log.Debug("Document successfully submitted. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Write the response to export  folder 
                string eClaimExport = ServerConfiguration.CurrConfig.ChiroPhysioReponsePath;
                // The response copy is named by the message id read from the reply, not the
                // request's. It is written only after ReadDocument succeeds, so a reply that fails
                // to read is not saved. FindResponseDocument later finds these files by their
                // machine-name prefix.
                if (!String.IsNullOrEmpty(eClaimExport))
                {
                    if (!Directory.Exists(eClaimExport))
                    {
                        Directory.CreateDirectory(eClaimExport);
                    }
                    string filename = Path.Combine(eClaimExport, ClientMachineName + " " + result.RD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, response);
                }
            }
            catch (Exception ex)
            {
                // Joins invoice number, message id, event id and the exception message into the
                // single error entry. The request's identifiers are copied so the caller can match
                // the failed result to its invoice.
                string err = "Error while sending Chiro/Physio Invoice.  Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT + ". MessageId = " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ". EventId = " + invoice.TD.EVENT_IDENTIFIER_EXT + ". " + ex.Message;
                Log.Error(err);
                ErrorOrWarning errMsg = new ErrorOrWarning() { MESSAGE_DESCRIPTION_CONTENT = err, MESSAGE_TYPE = "E" };
                result.ErrorsOrWarnings.Add(errMsg);
                result.MessageIdentifier = invoice.TD.MESSAGE_IDENTIFIER_ROOT;
                result.EventIdentifierRoot = invoice.TD.EVENT_IDENTIFIER_ROOT;
            }
            return result;
        }

        /// <summary>
        /// Same sequence and error handling as SendChiroPhysioRequest, but with the nullify request
        /// and result types and the nullify request and response folders.
        /// </summary>
        public NullifyResultChiroPhysio SendNullifyChiroPhysioRequest(NullifyRequestChiroPhysio invoice)
        {
            NullifyResultChiroPhysio result = new NullifyResultChiroPhysio();
            try
            {
                Log.Debug("Sending Nullify Chiro/Physio Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                invoice.CreateDocument(_telusApi, invoice.TD.ProviderUserName, invoice.TD.ProviderPassword, invoice.TD.ProviderLicense);
                Log.Debug("Document created. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Finilize will create XML request
                CheckErrorCode(_telusApi.finalizeRequest());
                // Get the XML request from API
                Log.Debug("Xml request is formed. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                string xmlRequest = _telusApi.getRequest();
                // Write the request to import folder
                string eClaimFile = ServerConfiguration.CurrConfig.NullifyChiroPhysioRequestPath;
                if (!String.IsNullOrEmpty(eClaimFile))
                {
                    if (!Directory.Exists(eClaimFile))
                    {
                        Directory.CreateDirectory(eClaimFile);
                    }
                    string filename = Path.Combine(eClaimFile, ClientMachineName + " " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, xmlRequest);
                }
                // Send the XML request
                Log.Debug("Sending request to TELUS server. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT + ")");
                CheckErrorCode(_telusApi.send(xmlRequest));
                Log.Debug("Received response from TELUS server. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                // Get the response 
                string response = _telusApi.getResponse();
                // Load response into API 
                _telusApi.loadResponse(response);

                // Read the document loaded into API
                result.ReadDocument(_telusApi);
                Log.Debug("Document successfully submitted. Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Write the response to export  folder 
                string eClaimExport = ServerConfiguration.CurrConfig.NullifyChiroPhysioReponsePath;
                if (!String.IsNullOrEmpty(eClaimExport))
                {
                    if (!Directory.Exists(eClaimExport))
                    {
                        Directory.CreateDirectory(eClaimExport);
                    }
                    string filename = Path.Combine(eClaimExport, ClientMachineName + " " + result.RD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, response);
                }
            }
            catch (Exception ex)
            {
                string err = "Error while sending Nullify Chiro/Physio Invoice.  Invoice No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT + ". MessageId = " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ". EventId = " + invoice.TD.EVENT_IDENTIFIER_EXT + ". " + ex.Message;
                Log.Error(err);
                ErrorOrWarning errMsg = new ErrorOrWarning() { MESSAGE_DESCRIPTION_CONTENT = err, MESSAGE_TYPE = "E" };
                result.ErrorsOrWarnings.Add(errMsg);
                result.MessageIdentifier = invoice.TD.MESSAGE_IDENTIFIER_ROOT;
                result.EventIdentifierRoot = invoice.TD.EVENT_IDENTIFIER_ROOT;
            }
            return result;
        }

        /// <summary>
        /// Same sequence and error handling as SendChiroPhysioRequest, using the predetermination
        /// types and folders.
        /// </summary>
        public PredeterminationResultChiroPhysio SendPredeterminationChiroPhysioRequest(PredeterminationRequestChiroPhysio invoice)
        {
            PredeterminationResultChiroPhysio result = new PredeterminationResultChiroPhysio();
            try
            {
                Log.Debug("Sending Predetermination: Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                invoice.CreateDocument(_telusApi, invoice.TD.ProviderUserName, invoice.TD.ProviderPassword, invoice.TD.ProviderLicense);
                Log.Debug("Document created.  Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Finilize will create XML request
                CheckErrorCode(_telusApi.finalizeRequest());
                // Get the XML request from API
                Log.Debug("Xml request is formed.  Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                string xmlRequest = _telusApi.getRequest();
                // Write the request to import folder
                string eClaimFile = ServerConfiguration.CurrConfig.PredeterminationChiroPhysioRequestPath;
                if (!String.IsNullOrEmpty(eClaimFile))
                {
                    if (!Directory.Exists(eClaimFile))
                    {
                        Directory.CreateDirectory(eClaimFile);
                    }
                    string filename = Path.Combine(eClaimFile, ClientMachineName + " " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, xmlRequest);
                }
                // Send the XML request
                Log.Debug("Sending request to TELUS server. Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                CheckErrorCode(_telusApi.send(xmlRequest));
                Log.Debug("Received response from TELUS server. Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);
                // Get the response 
                string response = _telusApi.getResponse();
                // Load response into API 
                _telusApi.loadResponse(response);

                // Read the document loaded into API
                result.ReadDocument(_telusApi);
                Log.Debug("Document successfully submitted. Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT);

                // Write the response to export  folder 
                string eClaimExport = ServerConfiguration.CurrConfig.PredeterminationChiroPhysioReponsePath;
                if (!String.IsNullOrEmpty(eClaimExport))
                {
                    if (!Directory.Exists(eClaimExport))
                    {
                        Directory.CreateDirectory(eClaimExport);
                    }
                    string filename = Path.Combine(eClaimExport, ClientMachineName + " " + result.RD.MESSAGE_IDENTIFIER_ROOT + ".xml");
                    SaveRequest(filename, response);
                }
            }
            catch (Exception ex)
            {
                string err = "Error while sending Predetermination. Pred No = " + invoice.TD.INVOICE_GROUPING_IDENTIFIERS_EXT + ". MessageId = " + invoice.TD.MESSAGE_IDENTIFIER_ROOT + ". EventId = " + invoice.TD.EVENT_IDENTIFIER_EXT + ". " + ex.Message; ;
                Log.Error(err);
                ErrorOrWarning errMsg = new ErrorOrWarning() { MESSAGE_DESCRIPTION_CONTENT = err, MESSAGE_TYPE = "E" };
                result.ErrorsOrWarnings.Add(errMsg);
                result.MessageIdentifier = invoice.TD.MESSAGE_IDENTIFIER_ROOT;
                result.EventIdentifierRoot = invoice.TD.EVENT_IDENTIFIER_ROOT;
            }
            return result;
        }


        /// <summary>
        /// Rebuilds a result from a reply saved earlier by SendChiroPhysioRequest instead of
        /// contacting the server. A null sendDate searches every saved file; otherwise only files
        /// last written on that calendar day are tried.
        /// </summary>
        public ResultChiroPhysio RestoreChiroPhysioResponse(string messageId, DateTime? sendDate)
        {
            ResultChiroPhysio invoiceResult = new ResultChiroPhysio();
            try
            {
                var fileContent = FindResponseDocument(ServerConfiguration.CurrConfig.ChiroPhysioReponsePath, messageId, sendDate);
                if (fileContent == null)
                {
                    // Turning a missing file into an exception routes it through the same catch as
                    // load or read failures.
                    throw new Exception("Responce file not found");
                }

                // XDocument.ToString gives the XML without its declaration, and that text is what
                // loadResponse receives.
                string response = fileContent.ToString();

                _telusApi.loadResponse(response);
                invoiceResult.ReadDocument(_telusApi);

                Log.Debug("Response successfully restored. MessageId= " + messageId + ".");
            }
            catch (Exception ex)
            {
                // Unlike the Send methods, failures here add no error entry. The exception is
                // stored in LastException, and the logged text omits its message.
                string err = "Error while restoring Chiro/Physio Response. MessageId = " + messageId + ".";

                Log.Error(err);
                invoiceResult.LastException = ex;

                return invoiceResult;
            }

            return invoiceResult;
        }

        /// <summary>
        /// Predetermination counterpart of RestoreChiroPhysioResponse, searching the
        /// predetermination response folder.
        /// </summary>
        public PredeterminationResultChiroPhysio RestorePredeterminationChiroPhysioResponse(string messageId, DateTime? sendDate)
        {
            PredeterminationResultChiroPhysio invoiceResult = new PredeterminationResultChiroPhysio();
            try
            {
                var fileContent = FindResponseDocument(ServerConfiguration.CurrConfig.PredeterminationChiroPhysioReponsePath, messageId, sendDate);
                if (fileContent == null)
                {
                    throw new Exception("Responce file not found");
                }

                string response = fileContent.ToString();

                _telusApi.loadResponse(response);
                invoiceResult.ReadDocument(_telusApi);

                Log.Debug("Response successfully restored. MessageId= " + messageId + ".");
            }
            catch (Exception ex)
            {
                string err = "Error while restoring Predetermination Response.  MessageId = " + messageId + ".";
                Log.Error(err);
                invoiceResult.LastException = ex;

                return invoiceResult;
            }

            return invoiceResult;
        }

        /// <summary>
        /// Nullify counterpart of RestoreChiroPhysioResponse, searching the nullify response
        /// folder.
        /// </summary>
        public NullifyResultChiroPhysio RestoreNullifyChiroPhysioResponse(string messageId, DateTime? sendDate)
        {
            NullifyResultChiroPhysio invoiceResult = new NullifyResultChiroPhysio();
            try
            {
                var fileContent = FindResponseDocument(ServerConfiguration.CurrConfig.NullifyChiroPhysioReponsePath, messageId, sendDate);
                if (fileContent == null)
                {
                    throw new Exception("Responce file not found");
                }

                string response = fileContent.ToString();

                _telusApi.loadResponse(response);
                invoiceResult.ReadDocument(_telusApi);

                Log.Debug("Response successfully restored. MessageId= " + messageId + ".");
            }
            catch (Exception ex)
            {
                string err = "Error while restoring Chiro/Physio Response.  MessageId = " + messageId + ".";
                Log.Error(err);
                invoiceResult.LastException = ex;

                return invoiceResult;
            }

            return invoiceResult;
        }

        /// <summary>
        /// Only negative codes throw; zero and positive values pass. The message joins the Api's
        /// last error, the description for the code and the status text, and the callers' catch
        /// blocks copy it into their results.
        /// </summary>
        private void CheckErrorCode(long error)
        {
            if (error < 0)
            {
                int code = (int)error;
                throw new Exception("Error = "
                    + _telusApi.getLastError()
                    + ", Description = " + _telusApi.getErrorDesc(ref code)
                    + ", Status = " + _telusApi.getStatusDesc()
                    );
            }
        }
        /// <summary>
        /// Parses the XML and removes every descendant element carrying a WIPE attribute, whatever
        /// its value, then returns the re-serialized document. The root element itself is never
        /// removed.
        /// </summary>
        private string FixRequestString(string xml)
        {
            XDocument doc = XDocument.Parse(xml);
            var xmlString = doc.ToString();

            var root = doc.Root;
            if (root == null) { return doc.ToString(); }
            root.Descendants().Where(x => x.Attributes("WIPE").Any()).Remove();

            return doc.ToString();
        }
        /// <summary>
        /// File.WriteAllText replaces an existing file, so a repeated message id overwrites the
        /// earlier copy.
        /// </summary>
        private void SaveRequest(string filename, string requestXml)
        {
            File.WriteAllText(filename, requestXml);
        }

        /// <summary>
        /// Scans files whose names start with the client machine name, optionally filtered by
        /// last-write date. Returns the first whose acknowledgement/targetMessage/id element has a
        /// root attribute equal to messageId, or null if none does. A missing or null folder, an
        /// unreadable file or malformed XML throws instead, which the Restore methods catch.
        /// </summary>
        private XDocument FindResponseDocument(string reponseFilePath, string messageId, DateTime? sendDate)
        {
            // GetFiles gives no ordering guarantee, so when several files match, which one is
            // returned depends on the order it yields.
            var files = Directory.GetFiles(reponseFilePath, ClientMachineName + "*.xml");
            foreach (var filename in files)
            {
                if (sendDate != null)
                {
                    FileInfo fi = new FileInfo(filename);
                    // LastWriteTime is local time, so the date compared is the local calendar day
                    // of the write.
                    if (fi.LastWriteTime.Date != sendDate.Value.Date) { continue; }
                }
                XDocument xDoc = XDocument.Load(filename);
                // Matches by local element names only, so namespaces do not matter. Only the first
                // matching id element in document order is checked.
                var id = xDoc
                        .Descendants()
                        .FirstOrDefault(item => {
                            if (item.Name.LocalName == requestMessageIdElementName)
                            {
                                if (item.Parent?.Name.LocalName == requestMessageElementName)
                                {
                                    if (item.Parent?.Parent?.Name.LocalName == requestElementName) { return true; }
                                }
                            }
                            return false;
                        })
                        ?.Attribute(requestMessageIdElementAttribute);

                // The comparison is ordinal and case-sensitive. A file without the element yields
                // null, which equals messageId only when messageId is itself null.
                if (id?.Value == messageId)
                {
                    return xDoc;
                }
            }
            return null;
        }





    }
}
