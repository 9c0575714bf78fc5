/*
 * Property attribute that holds one key string, set in the constructor and read through KeyName.
 */
using System;

namespace Pelterel.HcaiPms.Client.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class ErrorKeyAttribute : Attribute
    {
        public ErrorKeyAttribute(string key)
        {
            KeyName = key;
        }

        public string KeyName { get; private set; }
    }
}
