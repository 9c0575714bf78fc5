/*
 * Base for plugin parameter classes that round-trip through XML: ToString serializes the runtime
 * type with XmlSerializer, and ReadAndParseParams<T> turns such text back into T.
 */
using System.Text;
using System.Xml.Serialization;

using Veldenia.Models.AbstractLayer;

namespace BroadcastServiceLib.POCO.Notifications
{
    // This class is used to exchange parameters for notification plugins and should be the parent for
    // each specific notification plugin parameter class
    public abstract class AbstractNotificationParams : AbstractEntity, INotificationParams
    {
        /// <summary>
        /// Left out of the XML, so a delegate is never serialized or read back.
        /// </summary>
        [XmlIgnore]
        public Delegates.ParamsUpdated CallBackUpdated { get; set; }

        #region API
        /// <summary>
        /// Serializes the concrete subclass, not this base, and decodes the bytes as UTF-8.
        /// </summary>
        public override string ToString()
        {
            using (var ms = new System.IO.MemoryStream())
            {
                var x = new XmlSerializer(GetType()); ;
                x.Serialize(ms, this);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T ReadAndParseParams<T>(string pluginParams) where T : AbstractNotificationParams
        {
            // Null or empty text returns null without touching the serializer.
            if (string.IsNullOrEmpty(pluginParams))
                return null;
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = new System.IO.StringReader(pluginParams))
                { return serializer.Deserialize(reader) as T; }
            }
        }
        #endregion API
    }
}
