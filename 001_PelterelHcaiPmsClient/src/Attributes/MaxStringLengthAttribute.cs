/*
 * Property attribute holding a maximum string length and an XML-check flag. The one-argument
 * constructor turns the flag on; the two-argument constructor lets the caller choose it.
 */
using System;

namespace Pelterel.HcaiPms.Client.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Property)]
    public class MaxStringLengthAttribute : Attribute
    {
        public MaxStringLengthAttribute(int maxLength)
        {
            MaxLength = maxLength;
            IsXmlCheck = true;
        }

        public MaxStringLengthAttribute(int maxLength, bool isXmlCheck)
        {
            MaxLength = maxLength;
            IsXmlCheck = isXmlCheck;
        }
        public int MaxLength { get; private set; }
        public bool IsXmlCheck { get; set; }
    }
}
