/*
 * Checks that a base64-encoded XML patient argument is read into DymoPatientInfo. It also checks
 * that the label layout embedded in the same assembly has exactly one text object per property
 * that carries a TextNameAttribute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using DymoPrint.Model;
using DymoPrint.Utils;
using Xunit;

namespace DymoPrint.Tests
{
    public class LabelTests
    {
        [Fact]
        public void PatientArgumentIsReadAndTheShippedLabelHasAFieldForEachValue()
        {
            var xml = "<DymoPatientInfo><ClientName>Jane Roe</ClientName><FileNo>F-17</FileNo><DOB>1980-02-03</DOB></DymoPatientInfo>";
            // The argument is the XML encoded with Encoding.Default and then base64, so Load has
            // to decode it the same way; Gender, absent from the XML, stays null.
            var patient = DymoPatientInfo.Load(Convert.ToBase64String(Encoding.Default.GetBytes(xml)));
            Assert.Equal("Jane Roe", patient.ClientName);
            Assert.Equal("F-17", patient.FileNo);
            Assert.Equal("1980-02-03", patient.DOB);
            Assert.Null(patient.Gender);

            // the embedded default layout (read directly: XmlHelper's reader names the WPF MainWindow)
            XDocument label;
            // The resource name must match exactly, otherwise the stream is null and
            // XDocument.Load throws.
            using (var stream = typeof(DymoPatientInfo).Assembly.GetManifestResourceStream("DymoPrint.Labels.uoFolderLabelDYMO30323.dymo"))
                label = XDocument.Load(stream);
            var names = label.Root.ElementByLocalName("DYMOLabel").ElementByLocalName("DynamicLayoutManager")
                .ElementByLocalName("LabelObjects").ElementsByLocalName("TextObject")
                .Select(t => t.ElementByLocalName("Name").Value).ToList();
            var keys = typeof(DymoPatientInfo).GetProperties()
                .Select(p => p.GetCustomAttribute<TextNameAttribute>()?.Key).Where(k => k != null).ToList();
            // There are thirteen keyed properties. Because both lists are sorted before comparing,
            // each key must match exactly one TextObject name, with no extras on either side.
            Assert.Equal(13, keys.Count);
            Assert.Equal(keys.OrderBy(k => k), names.OrderBy(n => n));
        }
    }
}
