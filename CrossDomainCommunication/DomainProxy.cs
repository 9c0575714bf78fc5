using System;
using System.Collections.Generic;
using System.Linq;

namespace CrossDomainCommunication
{
    /// <summary>
    /// The recipient of this application domain, and the conversion of objects to the string dictionaries
    /// that travel between domains.
    /// </summary>
    public static class DomainProxy
    {
        /// <summary>Receives every value sent into this domain.</summary>
        public static IDomainRecipient DomainRecipient { get; set; }

        /// <summary>
        /// The readable public properties of obj (dates included) by name, each value as its string in the
        /// current culture; null values stay null. A null obj gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ObjectToPropertiesDictionary(object obj)
        {
            var result = new Dictionary<string, string>();
            if (obj == null) return result;
            foreach (var property in obj.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var value = property.GetValue(obj, null);
                result[property.Name] = value == null ? null : Convert.ToString(value);
            }
            return result;
        }

        /// <summary>
        /// True when each of fieldNames that both dictionaries hold has the same value in both. Names that one
        /// of them lacks are not compared.
        /// </summary>
        public static bool ComparePropertyDictionaries(Dictionary<string, string> first, Dictionary<string, string> second, IEnumerable<string> fieldNames)
        {
            if (first == null || second == null) return false;
            foreach (var name in fieldNames ?? Enumerable.Empty<string>())
            {
                if (first.TryGetValue(name, out var firstValue) && second.TryGetValue(name, out var secondValue)
                    && !string.Equals(firstValue, secondValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
