/*
 * Holds the patient fields printed on a label, decoded from a Base64 string that carries XML. Each
 * field is tagged with the name of the label text object it fills, and MainVm.SetPatientInfo reads
 * those tags by reflection.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace DymoPrint.Model
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TextNameAttribute : Attribute
    {
        /// <summary>
        /// Matched case-insensitively against a label TextObject's Name element; when null (the
        /// parameterless constructor), the property matches no text object.
        /// </summary>
        public string Key { get; }
        public TextNameAttribute()
        {
            this.Key = null;
        }
        public TextNameAttribute(string key)
        {
            this.Key = key;
        }
    }

    public class DymoPatientInfo
    {
        [TextName("FIO_Text")]
        public string ClientName { get; set; }

        [TextName("Address_Text")]
        public string Address { get; set; }

        [TextName("FileNo_Text")]
        public string FileNo { get; set; }

        [TextName("Telephone_Text")]
        public string HomePhone { get; set; }

        [TextName("Cell_Text")]
        public string MobilePhone { get; set; }

        [TextName("FP_Text")]
        public string FamilyPhysician { get; set; }

        [TextName("RefDr_Text")]
        public string ReferringProvider { get; set; }

        [TextName("OhipSc_Text")]
        public string OhipServiceCode { get; set; }

        [TextName("OhipNum_Text")]
        public string OhipNumber { get; set; }

        [TextName("Dob_Text")]
        public string DOB { get; set; }

        [TextName("Gender_Text")]
        public string Gender { get; set; }

        [TextName("Intake_Text")]
        public string IntakeDate { get; set; }

        [TextName("Bp_Text")]
        public string BillingProvider { get; set; }

        public static DymoPatientInfo Load(string source)
        {
            // Throws FormatException on input that isn't valid Base64.
            var bytes = Convert.FromBase64String(source);
            // The bytes are read with Encoding.Default, so the sender must use the same encoding
            // for non-ASCII characters to survive.
            var xmlText = Encoding.Default.GetString(bytes);

            XmlSerializer xmlserializer = new XmlSerializer(typeof(DymoPatientInfo));

            using (StringReader xmlstream = new StringReader(xmlText))
            {
                // XmlSerializer expects a root element named DymoPatientInfo with one child
                // element per property; missing children leave those properties null.
                return xmlserializer.Deserialize(xmlstream) as DymoPatientInfo;
            }
        }
    }
}
