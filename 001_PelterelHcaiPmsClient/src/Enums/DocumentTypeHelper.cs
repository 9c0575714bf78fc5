/*
 * Extension methods that convert DocumentType to and from text, treating AACN and the text FORM1
 * as the same type in both directions.
 */
using System;

namespace Pelterel.HcaiPms.Client.Enums
{
    public static class DocumentTypeHelper
    {
        public static string ToLocalString(this DocumentType ocfType)
        {
            switch (ocfType)
            {
                // AACN is written out as FORM1, which FromString reads back as AACN.
                case DocumentType.AACN: return "FORM1";
                default:                return ocfType.ToString();
            }
        }

        /// <summary>
        /// Matching is case-insensitive, so "aacn", "form1" and "Form1" all give AACN, never the
        /// Form1 member. Other text goes to Enum.Parse with ignoreCase, which also accepts numeric
        /// text such as "3" (OCF21B) and throws for unknown names. A null argument throws at
        /// ToUpper.
        /// </summary>
        public static DocumentType FromString(this string sOcfType)
        {
            DocumentType ocfType;
            try
            {
                if(sOcfType.ToUpper() == DocumentType.AACN.ToString() ||
                   sOcfType.ToUpper() == "FORM1")
                {
                    ocfType = DocumentType.AACN;
                }
                else
                {
                    ocfType = (DocumentType)Enum.Parse(typeof(DocumentType), sOcfType, true);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ocfType;
        }

    }
}
