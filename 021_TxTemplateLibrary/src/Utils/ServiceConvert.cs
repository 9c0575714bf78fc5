/*
 * Converts raw database and date values: null or DBNull becomes a default integer, and DateTime
 * values are normalised to local kind.
 */
using System;
using System.Data.SqlClient;
using Veldenia.Models;

namespace TxTemplateLibrary.Utils
{
    public static class ServiceConvert
    {
        private static object FixDbNull(object value)
        {
            return value is DBNull ? null : value;
        }

        /// <summary>
        /// DBNull or null gives defaultValue, 0 unless given; a boxed decimal 42 gives 42.
        /// </summary>
        public static int GetInteger(object aInput, int defaultValue = 0)
        {
            return FixDbNull(aInput) != null ? Convert.ToInt32(aInput) : defaultValue;
        }

        /// <summary>
        /// Unspecified values are only relabelled Local, not shifted in time; only UTC values
        /// change their clock time.
        /// </summary>
        public static DateTime GetDateTime(this DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Utc)
                // WLOG because Utc -> Local
                return dt.ToLocalTime();
            else if (dt.Kind == DateTimeKind.Unspecified)
                // WLOG because no conversion
                return DateTime.SpecifyKind(dt, DateTimeKind.Local);
            else
                // dt.Kind == DateTimeKind.Local
                return dt;
        }

    }
}
