/*
 * Stores per-user data grid column layouts in datagrids.config beside the executing assembly,
 * nested as user, model name and data template key, each holding Column elements. GetColumnInfos
 * reads one layout. SaveColumnInfos rewrites it, calling GetColumnInfos first so that an unchanged
 * layout is not written again. Both start from LoadDocument, which falls back to an in-memory root
 * when the file is absent or does not parse. DataGridColumnInfo carries a column's name,
 * visibility and order, with change notification and value equality.
 */
using Client.Base.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UniversalInfrastructure.ConfigurationManagment;
using XmlWritingService = ElteBex.Xml.XmlWritingService;

namespace Client.Base.Utils
{
    internal class DataGridConfiguration
    {
        private const string NodeColumnName = "Column";
        private const string AttributeName = "name";
        private const string AttributeOrder = "order";
        private const string AttributeVisible = "visible";

        private readonly string _pathConfig;
        private readonly string _user;
        private readonly string _nameModel;
        private readonly string _dataTemplateKey;

        internal DataGridConfiguration(string user, string nameModel, string dataTemplateKey)
        {
            // Falls back to the current directory when the assembly location has no directory
            // part.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Environment.CurrentDirectory;
            _pathConfig = Path.Combine(dir, "datagrids.config");
            _user = user;
            _nameModel = nameModel;
            _dataTemplateKey = dataTemplateKey;
        }

        internal List<DataGridColumnInfo> GetColumnInfos()
        {
            var root = LoadDocument();

            // A missing level at any depth yields an empty list rather than null.
            var userNode = root.ElementByLocalName(_user, false);
            if (userNode == null) return new List<DataGridColumnInfo>();

            var modelNode = userNode.ElementByLocalName(_nameModel, false);
            if (modelNode == null) return new List<DataGridColumnInfo>();

            var template = modelNode.ElementByLocalName(_dataTemplateKey, false);
            if (template == null) return new List<DataGridColumnInfo>();

            try
            {
                // Any exception while building the columns discards the whole layout and yields an
                // empty list.
                var dataGridColumns =  template.ElementsByLocalName(NodeColumnName)
                    .Select(c => new DataGridColumnInfo
                    {
                        Name = c.AttributeByLocalName(AttributeName).Value,
                        Visible = !bool.TryParse(c.AttributeByLocalName(AttributeVisible, false)?.Value ?? "true", out var v) | v,
                        Order = int.TryParse(c.AttributeByLocalName(AttributeOrder, false)?.Value ?? "-1", out var o) ? o : -1
                    })
                    .OrderBy(c => c.Order)
                    .ThenBy(c => c.Name);
                return dataGridColumns.ToList();
            }
            catch (Exception)
            {
                return new List<DataGridColumnInfo>();
            }
        }

        /// <summary>
        /// Does nothing without a model name or template key, and every exception during the save
        /// is swallowed.
        /// </summary>
        internal void SaveColumnInfos(List<DataGridColumnInfo> columns)
        {
            if (string.IsNullOrEmpty(_dataTemplateKey) || string.IsNullOrEmpty(_nameModel)) return;
            try
            {
                // Visible columns with a negative order are dropped; hidden columns are kept
                // whatever their order.
                columns = columns.Where(c => !c.Visible || c.Order >= 0).ToList();
                var root = LoadDocument();
                var userNode = root.ElementByLocalName(_user, false);
                // Missing nodes are created only when there is something to store, so an empty
                // layout adds no nodes to the file.
                if (userNode == null)
                {
                    if (!columns.Any())
                        return;

                    userNode = new XElement(_user);
                    root.Add(userNode);
                }

                var modelNode = userNode.ElementByLocalName(_nameModel, false);
                if (modelNode == null)
                {
                    if (!columns.Any())
                        return;

                    modelNode = new XElement(_nameModel);
                    userNode.Add(modelNode);
                }

                var oldLayoutNode = modelNode.ElementByLocalName(_dataTemplateKey, false);
                if (oldLayoutNode == null)
                {
                    if (!columns.Any())
                        return;

                    oldLayoutNode = new XElement(_dataTemplateKey);
                    modelNode.Add(oldLayoutNode);
                }

                // если колонки не изменились, сохранения не требуется
                var oldColumns = GetColumnInfos();
                // When the counts match and every new column has an equal old one by name,
                // visibility and order, the file is left untouched.
                if (oldColumns.Count == columns.Count && columns.All(c => !oldColumns.All(old => !old.Equals(c))))
                    return;

                // Replaces the old columns wholesale, writing visible as "true" or "false" and
                // order as its number, then saves the whole document.
                oldLayoutNode.RemoveAll();
                foreach (var c in columns)
                    oldLayoutNode.Add(
                        new XElement(NodeColumnName, 
                            new XAttribute(AttributeName, c.Name),
                            new XAttribute(AttributeVisible, c.Visible),
                            new XAttribute(AttributeOrder, c.Order)
                            )
                        );
                XmlWritingService.SaveXml2File(root, _pathConfig);
            }
            catch {}
        }

        private XElement LoadDocument()
        {
            // Without a file, or with one that does not parse (empty or cut short by an
            // interrupted save), an in-memory root with an empty user node is returned; nothing is
            // written until a save.
            if (!File.Exists(_pathConfig))
                return new XElement("root", new XElement(_user));
            try
            {
                // The bytes are read first, so the file is closed before parsing; only XML errors
                // fall back, and other I/O exceptions reach the caller.
                using (var stream = new MemoryStream(File.ReadAllBytes(_pathConfig)))
                    return XDocument.Load(stream).Root;
            }
            catch (System.Xml.XmlException)
            {
                return new XElement("root", new XElement(_user));
            }
        }
    }

    // Информация о колонке DataGrid.
    public class DataGridColumnInfo : Veldenia.Models.AbstractLayer.AbstractEntity
    {
        private string _name;
        private bool _visible;
        private int _order;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                RaisePropertyChanged(nameof(Visible));
            }
        }
        public int Order
        {
            get => _order;
            set
            {
                _order = value;
                RaisePropertyChanged(nameof(Order));
            }
        }

        /// <summary>
        /// Used by the unchanged-layout check in SaveColumnInfos.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DataGridColumnInfo column
                && column.Name == Name
                && column.Visible == Visible
                && column.Order == Order;
        }
    }
}
