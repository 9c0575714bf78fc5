// Stand-in for the eClaims SDK (eClaimsAPI): the Api object that builds a request as nested sections of
// named values, hands it to the messaging/transmitter components and walks the loaded response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace eClaimsAPI
{
    /// <summary>A section of a message: named values and nested sections, in the order they were written.</summary>
    public class Section
    {
        public string Name;
        public Section Parent;
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public readonly List<Section> Children = new List<Section>();

        public Section Add(string name)
        {
            var s = new Section { Name = name, Parent = this };
            Children.Add(s);
            return s;
        }

        public string this[string name] => Values.TryGetValue(name, out var v) ? v : null;

        public IEnumerable<Section> Descendants() => Children.SelectMany(c => new[] { c }.Concat(c.Descendants()));

        public IEnumerable<Section> All(string name) => Descendants().Where(c => c.Name == name);
    }

    public class Api : Api._Api
    {
        public interface _Api
        {
            long setServer(string name);
            string getLastError();
            string getErrorDesc(ref int code);
            int getStatus();
            string getStatusDesc();
            long setUserCredentials(string userName, string password, string license);
            long createRequest(string interactionId);
            long setValue(string name, string value);
            long setValue(string name, string value, bool validate);
            long setAllValues(string name, string value);
            long addSection(string name);
            long endSection(string name);
            long finalizeRequest();
            string getRequest();
            long send(string xmlRequest);
            string getResponse();
            long loadResponse(string xmlResponse);
            bool hasNextSection(string name);
            string getValue(string name);
        }

        /// <summary>Folder under the base folder that holds the components' configuration.</summary>
        public const string CONFIG_LOCATION = "config";

        static readonly Dictionary<int, string> Descriptions = new Dictionary<int, string>
        {
            { 0, "OK" }, { -7, "Failed to load the XML response string." },
            { -9, "Failed to find in the domain.cfg file the definition for interactionId " },
            { -15, "Server name (exp: 'TELUS') must be set before calling this function." },
            { -17, "Send failed: " }, { -19, "Credentials must be set before calling this function." },
            { -26, "Failed validation rule for section " }, { -29, "Internal error (see details in the log file)." },
            { -34, "Failed to instantiate the messaging COM object." }, { -50, "Failed to initialize the Transmitter component." },
            { -51, "User name may not be empty." }, { -52, "Password may not be empty." },
            { -60, "Name of the section or value cannot be empty." }, { -61, "Argument cannot be empty." },
            { -63, "Failed to find the definition for section named " },
        };

        public string Domain, Territory, BaseFolder, Server, UserName, Password, License;
        bool _initialized;
        ILogging _logger;
        IMessaging _messaging;
        ITransmitter _transmitter;
        IQueuing _queuing;
        Section _request, _current, _response, _cursor;
        string _requestXml, _responseXml, _lastError = "";

        long Fail(int code, string detail)
        {
            _lastError = code + ": " + Descriptions[code] + detail;
            _logger?.logError(_lastError);
            return code;
        }

        static bool Empty(string s) => string.IsNullOrEmpty(s);

        public long setDomain(string domain) { if (Empty(domain)) return Fail(-61, "domain"); Domain = domain; return 0; }
        public long setTerritory(string territory) { if (Empty(territory)) return Fail(-61, "territory"); Territory = territory; return 0; }
        public long setBaseFolder(string folder) { if (Empty(folder)) return Fail(-61, "base folder"); BaseFolder = folder; return 0; }
        public long setServer(string name) { if (Empty(name)) return Fail(-61, "server"); Server = name; return 0; }
        public void setLogger(ref ILogging logger) { _logger = logger; }
        public void setMessaging(IMessaging messaging) { _messaging = messaging; }
        public void setTransmitter(ITransmitter transmitter) { _transmitter = transmitter; }
        public void setQueuing(IQueuing queuing) { _queuing = queuing; }
        public void setInitialized(bool initialized) { _initialized = initialized; }

        public string getLastError() => _lastError;
        public string getErrorDesc(ref int code) => Descriptions.TryGetValue(code, out var d) ? d : "Unknown error " + code;

        /// <summary>One bit per attached component (logger 1, messaging 2, transmitter 4, queuing 8): 15 is ready.</summary>
        public int getStatus() => !_initialized ? 0 : (_logger != null ? 1 : 0) | (_messaging != null ? 2 : 0) | (_transmitter != null ? 4 : 0) | (_queuing != null ? 8 : 0);

        public string getStatusDesc()
        {
            if (!_initialized) return "Not initialized";
            var missing = new[] { _logger == null ? "logger" : null, _messaging == null ? "messaging" : null, _transmitter == null ? "transmitter" : null, _queuing == null ? "queuing" : null }.Where(m => m != null).ToArray();
            return missing.Length == 0 ? "Ready" : "Missing: " + string.Join(", ", missing);
        }

        public long setUserCredentials(string userName, string password, string license)
        {
            if (Empty(userName)) return Fail(-51, "");
            if (Empty(password)) return Fail(-52, "");
            UserName = userName; Password = password; License = license;
            return 0;
        }

        public long createRequest(string interactionId)
        {
            if (UserName == null) return Fail(-19, "");
            if (_messaging == null) return Fail(-34, "");
            if (!_messaging.knowsInteraction(interactionId)) return Fail(-9, interactionId);
            _request = _current = new Section { Name = interactionId };
            _requestXml = null;
            return 0;
        }

        public long setValue(string name, string value) => setValue(name, value, true);

        /// <summary>The flag is accepted and not used: this stand-in has no template to validate against.</summary>
        public long setValue(string name, string value, bool validate)
        {
            if (Empty(name)) return Fail(-60, "");
            if (_current == null) return Fail(-29, " no request");
            _current.Values[name] = value;
            return 0;
        }

        public long setAllValues(string name, string value) => setValue(name, value);

        public long addSection(string name)
        {
            if (Empty(name)) return Fail(-60, "");
            if (_current == null) return Fail(-29, " no request");
            _current = _current.Add(name);
            return 0;
        }

        public long endSection(string name)
        {
            if (_current?.Parent == null || _current.Name != name) return Fail(-63, name);
            _current = _current.Parent;
            return 0;
        }

        public long finalizeRequest()
        {
            if (_request == null) return Fail(-29, " no request");
            if (_current != _request) return Fail(-26, _current.Name + " is not closed");
            _requestXml = _messaging.toXml(_request);
            _logger?.logDebug("Request " + _request.Name + " finalized");
            return 0;
        }

        public string getRequest() => _requestXml;

        public long send(string xmlRequest)
        {
            if (Empty(Server)) return Fail(-15, "");
            if (_transmitter == null) return Fail(-50, "");
            try
            {
                _responseXml = _transmitter.transmit(Server, UserName, Password, License, xmlRequest);
                return 0;
            }
            catch (Exception ex) { return Fail(-17, ex.Message); }
        }

        public string getResponse() => _responseXml;

        public long loadResponse(string xmlResponse)
        {
            try { _response = _cursor = _messaging.fromXml(xmlResponse); return 0; }
            catch (Exception ex) { _response = _cursor = null; return Fail(-7, " " + ex.Message); }
        }

        /// <summary>
        /// Moves to the next section of that name: a sibling while inside one of that name (leaving it when
        /// there is none), else the first child of that name. False leaves the position unchanged otherwise.
        /// </summary>
        public bool hasNextSection(string name)
        {
            if (_cursor == null) return false;
            if (_cursor.Name == name && _cursor.Parent != null)
            {
                var siblings = _cursor.Parent.Children;
                var next = siblings.Skip(siblings.IndexOf(_cursor) + 1).FirstOrDefault(s => s.Name == name);
                _cursor = next ?? _cursor.Parent;
                return next != null;
            }
            var child = _cursor.Children.FirstOrDefault(s => s.Name == name);
            if (child != null) _cursor = child;
            return child != null;
        }

        public string getValue(string name) => _cursor?[name] ?? "";
    }
}
