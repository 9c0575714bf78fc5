/*
 * Converts objects of type T to and from JSON text with DataContractJsonSerializer, creating a new
 * serializer on each call. Writing serializes into a memory stream and decodes the bytes as UTF-8.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BaseCommunications.Json
{
    public static class JsonSerialiser<T>
    {
        public static string ObjectToJson(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                ser.WriteObject(stream, obj);

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T ObjectFromJson(string data)
        {
            // Reading turns the input string into bytes with Encoding.Unicode before the
            // serializer parses them.
            using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(data)))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                
                return (T)ser.ReadObject(stream);
            }
        }
    }
}
