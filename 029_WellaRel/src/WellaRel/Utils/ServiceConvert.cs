/*
 * Converts values read from database rows into typed values. Null and DBNull both count as missing
 * and return the caller's default. Any other value goes to Convert, which throws on text it cannot
 * parse or numbers out of range.
 */
using System;
using System.Data.SqlTypes;

namespace WellaRel.Utils
{
    public static class ServiceConvert
    {
        /// <summary>
        /// The earliest value a SQL Server datetime can hold. It stands in for missing dates so the
        /// result can still be written back to such a column.
        /// </summary>
        private static readonly DateTime MinDateValue = (DateTime)SqlDateTime.MinValue;


        /// <summary>
        /// Folds DBNull into null so every getter needs only one missing-value test.
        /// </summary>
        private static Object FixDbNull(object value)
        {
            if (value == null || value is DBNull)
                return null;
            return value;
        }
        public static bool GetBool(object aInput, bool defaultValue = false)
        {
            if(FixDbNull(aInput) == null)
                return defaultValue;
            // "true" and "False" parse; "yes" throws FormatException.
            return Convert.ToBoolean(aInput);
        }
        public static bool? GetBoolNullable(object aInput, bool? defaultValue = null)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToBoolean(aInput);
        }
        public static string GetString(object aInput, string defaultValue ="")
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            // Numbers and dates are formatted with the current culture.
            return Convert.ToString(aInput);
        }

        #region Числовые типы данных

        public static byte GetByte(object aInput, byte defaultValue = 0)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            // An input of 300 throws OverflowException instead of wrapping.
            return Convert.ToByte(aInput);
        }
        public static byte? GetByteNullable(object aInput, byte? defaultValue = null)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToByte(aInput);
        }

        public static short GetShort(object aInput, short defaultValue = 0)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToInt16(aInput);
        }
        public static short? GetShortNullable(object aInput, short? defaultValue = null)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToInt16(aInput);
        }

        public static int GetInteger(object aInput, int defaultValue = 0)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToInt32(aInput);
        }
        public static int? GetIntegerNullable(object aInput, int? defaultValue = null)
        {
            if (FixDbNull(aInput) == null)
                return defaultValue;
            return Convert.ToInt32(aInput);
        }
        #endregion

        #region Тип данных дата-время

        public static DateTime GetDateTime(object aInput)
        {
            // A missing input gives MinDateValue.
            var dt = ((FixDbNull(aInput) != null) ? Convert.ToDateTime(aInput) : MinDateValue);
            // Unspecified kind, including MinDateValue, is stamped as UTC without shifting the
            // clock value; Local and Utc values pass through unchanged.
            if (dt.Kind == DateTimeKind.Unspecified)
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            return dt;
        }
        #endregion

    }
}
