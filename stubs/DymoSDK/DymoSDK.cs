// Stands in for the DYMO Connect SDK (DymoSDK), a label-printer device library no registry serves.
// Only the members the code calls. It reads the label's objects from the .dymo XML and renders a
// blank preview; it finds no printer, and a print is refused, as with no DYMO device attached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DymoSDK
{
    public static class App
    {
        /// <summary>
        /// Empty in this stub; the DYMO Connect SDK's Init sets up the library before labels or
        /// printers are used.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace DymoSDK.Interfaces
{
    public enum TypeObject
    {
        text,
        barcode,
        image,
        shape
    }

    public interface ILabelObject
    {
        string Name { get; }
        TypeObject Type { get; }
    }

    public interface IDymoLabel
    {
        byte[] Preview { get; }
        void LoadLabelFromXML(string xml);
        void GetPreviewLabel();
        IEnumerable<ILabelObject> GetLabelObjects();
    }

    public interface IPrinter
    {
        string Name { get; }
    }
}

namespace DymoSDK.Implementations
{
    using DymoSDK.Interfaces;

    public class DymoLabel : IDymoLabel
    {
        private class LabelObject : ILabelObject
        {
            public string Name { get; set; }
            public TypeObject Type { get; set; }
        }

        // 1x1 transparent PNG
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        private List<ILabelObject> _objects = new List<ILabelObject>();

        public static IDymoLabel Instance { get; } = new DymoLabel();

        public byte[] Preview { get; private set; }

        public void LoadLabelFromXML(string xml)
        {
            var objects = XDocument.Parse(xml).Descendants().FirstOrDefault(e => e.Name.LocalName == "LabelObjects");
            _objects = (objects?.Elements() ?? Enumerable.Empty<XElement>()).Select(e => (ILabelObject)new LabelObject
            {
                Name = e.Elements().FirstOrDefault(n => n.Name.LocalName == "Name")?.Value,
                Type = e.Name.LocalName.StartsWith("Barcode") || e.Name.LocalName.StartsWith("QRCode") ? TypeObject.barcode
                    : e.Name.LocalName.StartsWith("Image") ? TypeObject.image
                    : e.Name.LocalName.StartsWith("Text") ? TypeObject.text : TypeObject.shape
            }).ToList();
            Preview = null;
        }

        public void GetPreviewLabel()
        {
            Preview = BlankPng;
        }

        public IEnumerable<ILabelObject> GetLabelObjects()
        {
            return _objects;
        }
    }

    public class DymoPrinter
    {
        public static DymoPrinter Instance { get; } = new DymoPrinter();

        public IEnumerable<IPrinter> GetPrinters()
        {
            return Enumerable.Empty<IPrinter>();
        }

        public bool PrintLabel(IDymoLabel label, string printerName, int copies, bool collate, bool mirror, int rollSelected, bool chainMarks, bool barcodeGraphsQuality)
        {
            return false;
        }
    }
}
