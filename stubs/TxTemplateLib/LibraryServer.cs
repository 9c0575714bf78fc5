// Replacement for the template-library SOAP server (TxTemplateLib.asmx) that 021 TxTemplateLibrary calls through
// its TxTemplateLibSoapClient (basicHttpBinding: SOAP 1.1 envelopes, bodies in the proxy's data-contract form).
// It keeps the labels, templates and audit records it is sent in library.xml under its data folder and answers
// from them; an unknown label or template id, an empty or taken label name is answered with a SOAP fault.
// The login and password of each call are not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TxTemplateLib
{
    public class Label
    {
        public int Id;
        public string Name;
    }

    public class Template
    {
        public int Id;
        public string Name;
        public string Description;
        public DateTime Modified;
        public List<int> Labels = new List<int>();
        public byte[] Bytes;
    }

    public class Audit
    {
        public DateTime Date;
        public string Table, Operation, Description, User, Host;
    }

    public class Library
    {
        public int LastId;
        public List<Label> Labels = new List<Label>();
        public List<Template> Templates = new List<Template>();
        public List<Audit> Audits = new List<Audit>();
    }

    public class LibraryServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        // The contract namespace of the client's proxy (ServiceContract and DataContract Namespace).
        private static readonly XNamespace Ns = "http://203.0.113.10/";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Library));
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _file;
        private readonly Library _library;

        public string Prefix { get; }

        public LibraryServer(string prefix, string folder)
        {
            Prefix = prefix;
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "library.xml");
            if (File.Exists(_file))
                using (var stream = File.OpenRead(_file))
                    _library = (Library)Serializer.Deserialize(stream);
            else
                _library = new Library();
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                XElement answer;
                try
                {
                    var request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                    var operation = request.Name.LocalName;
                    lock (_library)
                        answer = new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), Answer(operation, request)));
                    context.Response.StatusCode = 200;
                }
                catch (Exception ex)
                {
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", ex.Message));
                    context.Response.StatusCode = 500;
                }
                context.Response.ContentType = "text/xml; charset=utf-8";
                using (var writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                    new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", answer)).Save(writer);
                context.Response.Close();
            }
        }

        private object Answer(string operation, XElement request)
        {
            string Text(string name) => (string)request.Element(Ns + name);
            byte[] Bytes() => Text("fileBytes") is string text ? Convert.FromBase64String(text) : null;
            int id = (int?)request.Element(Ns + "id") ?? 0;

            switch (operation)
            {
                case "GetLabels":
                    return Labels(false);
                case "GetLabelCounts":
                    return Labels(true);
                case "GetTextTemplates":
                    var idLabel = (int)request.Element(Ns + "idLabel");
                    // Label id 0 is "All".
                    if (idLabel != 0)
                        FindLabel(idLabel);
                    return _library.Templates.Where(t => idLabel == 0 || t.Labels.Contains(idLabel)).OrderBy(t => t.Name).Select(TemplateModel);
                case "GetAuditLog":
                    return _library.Audits.Select(a => new XElement(Ns + "AuditModel", Value("Date", a.Date), Value("Table", a.Table),
                        Value("Operation", a.Operation), Value("Description", a.Description), Value("User", a.User), Value("Host", a.Host)));
                case "AddLabel":
                    var label = new Label { Id = ++_library.LastId, Name = LabelName(Text("label"), 0) };
                    _library.Labels.Add(label);
                    return Write(request, "Label", "Insert", $"Label {label.Name} added", label.Id);
                case "RenameLabel":
                    label = FindLabel(id);
                    var oldName = label.Name;
                    label.Name = LabelName(Text("name"), id);
                    return Write(request, "Label", "Update", $"Label {oldName} renamed to {label.Name}", true);
                case "RemoveLabel":
                    label = FindLabel(id);
                    _library.Labels.Remove(label);
                    _library.Templates.ForEach(t => t.Labels.Remove(id));
                    return Write(request, "Label", "Delete", $"Label {label.Name} deleted", true);
                case "AddTextTemplate":
                    var template = new Template { Id = ++_library.LastId, Name = Text("name"), Bytes = Bytes(), Modified = DateTime.UtcNow };
                    _library.Templates.Add(template);
                    return Write(request, "TextTemplate", "Insert", $"Template {template.Name} added", template.Id);
                case "RemoveTextTemplate":
                    template = FindTemplate(id);
                    _library.Templates.Remove(template);
                    return Write(request, "TextTemplate", "Delete", $"Template {template.Name} deleted", true);
                case "UpdateTextTemplate":
                    template = FindTemplate(id);
                    template.Description = Text("description");
                    template.Modified = DateTime.UtcNow;
                    return Write(request, "TextTemplate", "Update", $"Template {template.Name} description changed", true);
                case "RenameTextTemplate":
                    template = FindTemplate(id);
                    oldName = template.Name;
                    template.Name = Text("name");
                    template.Description = Text("description");
                    template.Bytes = Bytes() ?? template.Bytes;
                    template.Modified = DateTime.UtcNow;
                    return Write(request, "TextTemplate", "Update", $"Template {oldName} renamed to {template.Name}", true);
                case "SetTextTemplateLabels":
                    template = FindTemplate(id);
                    template.Labels = request.Element(Ns + "labelIds")?.Elements().Select(e => FindLabel((int)e).Id).Distinct().ToList() ?? new List<int>();
                    return Write(request, "TextTemplate", "Update", $"Template {template.Name} labelled " +
                        string.Join(", ", template.Labels.Select(l => FindLabel(l).Name)), true);
                case "DownloadTextTemplate":
                    template = FindTemplate(id);
                    return Write(request, "TextTemplate", "Download", $"Template {template.Name} downloaded", Convert.ToBase64String(template.Bytes ?? new byte[0]));
                default:
                    throw new InvalidOperationException($"Unknown operation {operation}");
            }
        }

        private static XElement Value(string name, object value) => value == null ? null : new XElement(Ns + name, value);

        private IEnumerable<XElement> Labels(bool counts) =>
            new[] { new Label { Id = 0, Name = "All" } }.Concat(_library.Labels.OrderBy(l => l.Name))
                .Select(l => new XElement(Ns + (counts ? "LabelCountModel" : "LabelModel"), Value("Id", l.Id), Value("Name", l.Name),
                    counts ? Value("Count", _library.Templates.Count(t => l.Id == 0 || t.Labels.Contains(l.Id))) : null));

        private XElement TemplateModel(Template t) =>
            new XElement(Ns + "TxTemplateModel", Value("Id", t.Id), Value("Name", t.Name), Value("Modified", t.Modified.ToUniversalTime()),
                Value("Description", t.Description), new XElement(Ns + "Labels",
                    t.Labels.Select(id => new XElement(Ns + "LabelModel", Value("Id", id), Value("Name", FindLabel(id).Name)))));

        private Label FindLabel(int id) => _library.Labels.FirstOrDefault(l => l.Id == id) ?? throw new ArgumentException($"Unknown label id {id}");

        private Template FindTemplate(int id) => _library.Templates.FirstOrDefault(t => t.Id == id) ?? throw new ArgumentException($"Unknown template id {id}");

        private string LabelName(string name, int id)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The label name is empty");
            if (name.Equals("All", StringComparison.OrdinalIgnoreCase) || _library.Labels.Any(l => l.Id != id && l.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException($"Label {name} already exists");
            return name;
        }

        /// <summary>Records the change with the caller's user and machine name, saves the library and gives the result.</summary>
        private object Write(XElement request, string table, string operation, string description, object result)
        {
            _library.Audits.Add(new Audit
            {
                Date = DateTime.UtcNow, Table = table, Operation = operation, Description = description,
                User = (string)request.Element(Ns + "user") ?? string.Empty, Host = (string)request.Element(Ns + "machineName") ?? string.Empty
            });
            using (var stream = File.Create(_file))
                Serializer.Serialize(stream, _library);
            return result;
        }
    }
}
