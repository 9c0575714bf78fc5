/*
 * Reads typed values from the application's appSettings by key: each method looks up the raw
 * string and converts it. Single-value getters return null when the key is missing or the text
 * does not parse, instead of throwing. List getters split on the caller's separators and drop
 * empty pieces. No state is kept here; every call goes back to ConfigurationManager.AppSettings.
 */
using System;
using System.Configuration;
using System.Linq;

namespace BaseInfrastructure.Configuration
{
    public static class ConfigurationHelper
    {
        // ReSharper disable MemberCanBePrivate.Global
        public static String GetString(String configurationName)
        {
            return ConfigurationManager.AppSettings[configurationName];
        }
        // ReSharper restore UnusedMember.Global
        public static String[] GetList(String configurationName, char[] separators)
        {
            String value = ConfigurationManager.AppSettings[configurationName];
            // Pieces are trimmed after RemoveEmptyEntries has run, so a piece of only spaces
            // survives as an empty string: "a, ,b" split on ',' gives ["a", "", "b"].
            return value == null ? null : value.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }
        // ReSharper restore UnusedMember.Global
        public static Int32? GetInt(String configurationName)
        {
            String value = ConfigurationManager.AppSettings[configurationName];
            Int32 number;
            return Int32.TryParse(value, out number) ? (Int32?)number : null;
        }
        // ReSharper restore UnusedMember.Global
        public static Int32[] GetIntList(String configurationName, char[] separators)
        {
            try
            {
                String value = ConfigurationManager.AppSettings[configurationName];
                // Int32.Parse throws on any non-numeric piece, and the catch turns that into null
                // for the whole list rather than a partial array; surrounding spaces are accepted
                // by Int32.Parse itself.
                return value == null ? null : value.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(item => Int32.Parse(item)).ToArray();
            }
            catch
            {
                return null;
            }
        }
        // ReSharper restore UnusedMember.Global
        public static Int32[] GetIntRange(String configurationName)
        {
            String value = ConfigurationManager.AppSettings[configurationName];
            // Only the first two parts are read. A leading minus makes the first part empty, so
            // "-5-10" fails the parse and returns null.
            String[] parts = value.Split('-');
            if (parts.Length < 2)
            {
                return null;
            }
            Int32 start;
            if (!Int32.TryParse(parts[0], out start))
            {
                return null;
            }
            Int32 end;
            if (!Int32.TryParse(parts[1], out end))
            {
                return null;
            }
            // The count is the distance between the bounds, so the end is excluded: "3-7" gives
            // count 4 and the array [3, 4, 5, 6].
            Int32 count = Math.Abs(end - start);
            return Enumerable.Range(start, count).ToArray();
        }
        // ReSharper restore UnusedMember.Global
        public static Boolean? GetBoolean(String configurationName)
        {
            // A missing key becomes an empty string, which TryParse rejects, so the result is
            // null.
            String value = (ConfigurationManager.AppSettings[configurationName] ?? String.Empty).ToLower();
            Boolean boolValue;
            return Boolean.TryParse(value, out boolValue) ? (Boolean?)boolValue : null;
        }
        // ReSharper restore UnusedMember.Global
        public static DateTime? GetDateTime(String configurationName)
        {
            String value = ConfigurationManager.AppSettings[configurationName];
            DateTime date;
            // DateTime.TryParse and TimeSpan.TryParse below read the text with the current
            // culture's formats.
            return DateTime.TryParse(value, out date) ? (DateTime?)date : null;
        }
        // ReSharper restore UnusedMember.Global
        public static TimeSpan? GetTimeSpan(String configurationName)
        {
            String value = ConfigurationManager.AppSettings[configurationName];
            TimeSpan span;
            return TimeSpan.TryParse(value, out span) ? (TimeSpan?)span : null;
        }
        // ReSharper restore MemberCanBePrivate.Global
    }
}
