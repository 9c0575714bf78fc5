/*
 * Parses fixed-width fee lines into OhipCodeModel records, one per non-blank line. Each line is
 * cut by position into a four-character code, two eight-digit dates and five eleven-digit fee
 * fields, and the two helpers turn those pieces into dates and numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElteBex.DbUpdater.Ohip
{
    public static class ParserOhipPrice
    {
        public static List<OhipCodeModel> Parse(string text)
        {
            // A line shorter than 75 characters makes Substring throw, and ToList at the end runs
            // the lazy Select, so any such error surfaces from Parse itself.
            var rows = text.Replace("\r\n", "\n").Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Where(l => !string.IsNullOrEmpty(l.Trim())).ToArray();
            var aCodes = rows.Select(row =>
            {
                // 1-0000-011010201002010-20171001999999990000000000000000000000
                var strTerminate = row.Substring(12, 8);
                var result = new OhipCodeModel
                {
                    Code = row.Substring(0, 4),
                    EffectiveDate = Str2Date(row.Substring(4, 8)),
                    TerminationDate = strTerminate.Equals("99999999") ? (DateTime?)null : Str2Date(strTerminate),
                    ProviderFee = StrN2Double(row.Substring(20, 11)),
                    AssistantFee = StrN2Double(row.Substring(31, 11)),
                    SpecialistFee = StrN2Double(row.Substring(42, 11)),
                    AnaesthetistFee = StrN2Double(row.Substring(53, 11)),
                    NonAnaesthetistFee = StrN2Double(row.Substring(64, 11))
                };
                return result;
            });
            return aCodes.ToList();
        }

        private static double StrN2Double(string src)
        {
            // The fee has four implied decimals: "00001234500" becomes "0000123.4500", which
            // parses to 123.45; text that will not parse yields 0.
            var decimalText = src.Insert(7, ".");
            try
            {
                return double.Parse(decimalText.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static DateTime Str2Date(string src)
        {
            // A day part of "00" is replaced by "01" before parsing; a date that still fails makes
            // ParseExact throw to the caller.
            if (src.EndsWith("00"))
            {
                src = src.Substring(0, 7) + "1";
            }
            try
            {
                return DateTime.ParseExact(src, "yyyyMMdd", null);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
