/*
 * Serves as the base for appointment options holding an integer Value and a string Type, and
 * raises change notifications only when a value actually changes. ToString serializes the concrete
 * subclass to UTF-8 XML. SetParams reads such XML back through a serializer for the same runtime
 * type and copies Value and Type onto this instance. Text written by one subclass is therefore
 * meant to be read by an instance of that same subclass.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Veldenia.Models.AbstractLayer;

namespace Veldenia.Models
{
    public abstract class UserAppointmentOption : AbstractEntity
    {
        private int value;
        private string type;

        public int Value
        {
            get => value; 
             set 
            {
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }
        public string Type
        {
            get => type;
            set
            {
                if (type != value)
                {
                    type = value;
                    RaisePropertyChanged(nameof(Type));
                }
            }
        }

        public void SetParams(string options)
        {
            // Null or empty input leaves both properties unchanged.
            if (string.IsNullOrEmpty(options))
            {
                return;
            }

            // The serializer targets the concrete runtime type, matching the XML that ToString writes.
            XmlSerializer ser = new XmlSerializer(GetType());
            using (StringReader reader = new StringReader(options))
            {
                var result = ser.Deserialize(reader);
                if (result != null && result is UserAppointmentOption)
                {
                    var userOption = result as UserAppointmentOption;
                    // Assigning through the properties raises notifications only for values that
                    // differ from the current ones.
                    Value = userOption.Value;
                    Type = userOption.Type;
                }
            }
        }

        public override string ToString()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(GetType());
                xmlSerializer.Serialize(memoryStream, this);
                // The whole stream is decoded as UTF-8 into one string, in the form SetParams
                // reads back.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }
}
