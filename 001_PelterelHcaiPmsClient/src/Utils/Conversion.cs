using Pelterel.HcaiPms.Client.Enums;
using System;
using System.Globalization;
using System.Linq;

namespace Pelterel.HcaiPms.Client.Utils
{
    /// <summary>
    /// Convert types in/from HCAI specific datatypes
    /// </summary>
    public static class Conversion
    {
        #region DateTime

        /// <summary>
        /// Convert a DateTime to a string in HCAI format: "yyyyMMdd"
        /// </summary>
        /// <param name="date"> DateTime to be converted</param>
        /// <returns>HCAI format: "yyyyMMdd"</returns>
        public static string ToHcaiDate(this DateTime date)
        {
            // Uses the current thread culture, so a culture with a non-Gregorian calendar would
            // change the digits; the result is always eight characters, e.g. 2024-03-05 becomes
            // "20240305".
            return date.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Convert a DateTime to a string in HCAI format: "yyyy-MM-dd"
        /// </summary>
        /// <param name="date"> DateTime to be converted</param>
        /// <returns>HCAI format: "yyyy-MM-dd"</returns>
        public static string ToHcaiDate2(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Convert a DateTime to a string in HCAI format: "yyyy-MM-ddTHH:mm:ss.00Z"
        /// </summary>
        /// <param name="date"> DateTime to be converted</param>
        /// <returns>HCAI format: "yyyy-MM-ddTHH:mm:ss.00Z"</returns>
        public static string ToHcaiDateTime(this DateTime date)
        {
            // The time is written as given, with no conversion to UTC, even though the text ends
            // in a literal "Z" and a fixed ".00" fraction; callers must pass a value that is
            // already UTC.
            return date.ToString("yyyy-MM-ddTHH:mm:ss.00Z");
        }

        #endregion DateTime

        #region Values

        /// <summary>
        /// Format decimal to HCAI about character point
        /// </summary>
        /// <param name="value">Decimal point value</param>
        /// <returns>String format value '#.00'</returns>
        public static string ToHcaiDecimal(this decimal value)
        {
            // "F" uses the current culture with two decimals, so a comma decimal separator is
            // swapped for a dot, e.g. 12.5 becomes "12.50". Group separators are not emitted by
            // "F", so the replacement only touches the decimal mark.
            return value.ToString("F").Replace(",", ".");
        }

        /// <summary>
        /// Format telephone number to HCAI 9 digit format
        /// </summary>
        /// <param name="value">Telephone number</param>
        /// <returns>Format value '#########'</returns>
        public static string ToHcaiPhoneNumber(this string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            // Only parentheses, spaces and hyphens are removed, so "(416) 555-1234" becomes
            // "4165551234"; dots, plus signs and letters pass through, and the length is not
            // checked.
            return value.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "").Trim();
        }

        /// <summary>
        /// Convert a string to long value
        /// </summary>
        /// <param name="val">string value</param>
        /// <returns>long value</returns>
        public static long ToLong(string val)
        {
            try
            {
                // Null or empty gives 0; any other text that does not parse, or that overflows,
                // still throws from Parse, and the catch only rethrows it.
                if (!string.IsNullOrEmpty(val))
                    return long.Parse(val);
                return 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a string to Int32 value
        /// </summary>
        /// <param name="val">string value</param>
        /// <returns>int value</returns>
        public static int ToInt32(string val)
        {
            try
            {
                // Null or empty gives 0; malformed or out-of-range text throws, and the catch
                // rethrows it unchanged.
                if (!string.IsNullOrEmpty(val))
                    return int.Parse(val);
                return 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a string to unit value
        /// </summary>
        /// <param name="val">string value</param>
        /// <returns>uint value</returns>
        public static uint ToUInt(string val)
        {
            try
            {
                // Null or empty gives 0; a negative or malformed value throws when parsed.
                if (!string.IsNullOrEmpty(val))
                    return uint.Parse(val);
                return 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a string to decimal value
        /// </summary>
        /// <param name="val">string value</param>
        /// <returns>decimal value</returns>
        public static decimal ToDecimal(string val)
        {
            try
            {
                // Parsing is culture-invariant, so "12.50" reads as 12.5 whatever the machine
                // culture is, and "12,50" is rejected.
                if (!string.IsNullOrEmpty(val))
                    return decimal.Parse(val, CultureInfo.InvariantCulture);
                return 0.0m;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a string to nullable DateTime value
        /// Format string as: "yyyyMMdd". Value zero will be converted to null.
        /// </summary>
        /// <param name="val">Date string in HCAI format</param>
        /// <returns>DateTime nullable value</returns>
        public static DateTime? HcaiDate(string val)
        {
            try
            {
                if (string.IsNullOrEmpty(val))
                    return null;
                // The exact formats are tried first; the fallback parse uses the current culture,
                // so the same string can be read differently on differently configured machines.
                if (DateTime.TryParseExact(val, new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                    || DateTime.TryParse(val, out date))
                {
                    // DateTime.MinValue is treated as "no date". Any other value is taken as local
                    // time and shifted to UTC, so a date-only value can fall on the previous or
                    // next day once converted.
                    return date == DateTime.MinValue
                        ? (DateTime?)null
                        : DateTime.SpecifyKind(date, DateTimeKind.Local).ToUniversalTime();
                }

                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a string to nullable DateTime value
        /// Format string as: "yyyyMMdd". Value zero will be converted to null.
        /// </summary>
        /// <param name="val">Date string in HCAI format</param>
        /// <returns>DateTime nullable value</returns>
        public static DateTime? HcaiDateTime(string val)
        {
            try
            {
                if (string.IsNullOrEmpty(val))
                    return null;
                // The last pattern has a three-letter year, so it matches only strings that the
                // fallback parse would otherwise have to handle.
                if (DateTime.TryParseExact(val, new[] { "yyyyMMddHHmmss.ffzzz", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyy-MM-ddTHH:mm:ss.ff%K" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                    || DateTime.TryParse(val, out date))
                {
                    // The Kind set by a zone or "Z" in the text is discarded and the value is
                    // treated as local before it is converted to UTC.
                    return date == DateTime.MinValue
                        ? (DateTime?)null
                        : DateTime.SpecifyKind(date, DateTimeKind.Local).ToUniversalTime();
                }

                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a mandatory string to DateTime value
        /// Format string as: "yyyyMMdd"
        /// </summary>
        /// <param name="val">Date string in HCAI format</param>
        /// <returns>DateTime value</returns>
        public static DateTime HcaiDateTimeMandatory(string val)
        {
            try
            {
                // This throws on empty input and on any unparseable or MinValue date, so callers
                // never receive a default date.
                if (string.IsNullOrEmpty(val))
                    throw new Exception("No mandatory date!");

                var result = HcaiDateTime(val);
                if (!result.HasValue)
                    throw new Exception($"Not parsing date '{val}'!");

                return result.Value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Convert a HCAI flag string to nullable FlagEnum value
        /// </summary>
        /// <param name="val">string vlue</param>
        /// <returns>FlagEnum nullable value</returns>
        public static FlagEnum? HcaiFlagToFlagEnum(string val)
        {
            if (string.IsNullOrEmpty(val))
                return null;
            // Only "true" (compared case-insensitively) maps to 1. Every other non-empty text,
            // including "1" or "yes", maps to 0.
            return (FlagEnum?)(val.ToLower() == "true" ? 1 : 0);
        }

        /// <summary>
        /// Convert a HCAI flag short to nullable FlagEnum value
        /// </summary>
        /// <param name="val">short vlue</param>
        /// <returns>FlagEnum nullable value</returns>
        public static FlagEnum? HcaiFlagToFlagEnum(short? val)
        {
            if (val == null)
                return null;
            // Only 1 maps to 1; every other number maps to 0.
            return (FlagEnum?)(val.Value == 1 ? 1 : 0);
        }

        /// <summary>
        /// Convert a string to generic type enum value
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <param name="code">string val</param>
        /// <returns></returns>
        public static T ToEnumParse<T>(this string code)
        {
            try
            {
                // Empty input gives default(T) rather than an error. Parse is case-sensitive and
                // also accepts numeric text, even numbers that no enum member has.
                return string.IsNullOrEmpty(code)
                    ? default
                    : (T)Enum.Parse(typeof(T), code);
            }
            catch
            {
                // The original parse exception is dropped; only the code and the enum name are
                // kept in the message.
                throw new Exception("ToEnumParse exception on convert '" + code + "' to enum '" + typeof(T).Name + "'");
            }
        }

        /// <summary>
        /// Convert a string to nullable GenderEnum
        /// Format string as: {MALE, FEMALE, TRANGENDER, U_NONBINARY, OTHER}
        /// </summary>
        /// <param name="val">string val</param>
        /// <returns>GenderEnum nullable value</returns>
        public static GenderEnum? ToGender(this string val)
        {
            // Only the first letter is used, so "male", "M" and "Mxyz" all parse as the enum
            // member named by that uppercase letter.
            return string.IsNullOrEmpty(val)
                ? (GenderEnum?)null
                : val.ToUpper().Substring(0, 1).ToEnumParse<GenderEnum>();
        }

        /// <summary>
        /// Convert a string to GenderEnum
        /// Format string as: {MALE, FEMALE, TRANGENDER, U_NONBINARY, OTHER}
        /// </summary>
        /// <param name="val">string val</param>
        /// <returns>GenderEnum value</returns>
        public static GenderEnum ToGenderStrong(this string val)
        {
            // Empty input falls back to F instead of null; other input is read from its first
            // letter, as in ToGender.
            return string.IsNullOrEmpty(val)
                ? GenderEnum.F
                : val.ToUpper().Substring(0, 1).ToEnumParse<GenderEnum>();
        }

        /// <summary>
        /// Remove all control characters from a string
        /// </summary>
        /// <param name="value">string val</param>
        /// <returns>trimed string</returns>
        public static string Prepare(this string value)
        {
            if (value != null)
            {
                // If the string contains control characters, create a new string without them.
                if (value.Any(c => c < 32 && c != '\n' && c != '\r' && c != '\t'))
                {
                    // 10 is line feed, 13 carriage return, 9 tab
                    value =
                        new string(
                        value
                            .Where(c => c >= 32 || c == '\n' || c == '\r' || c == '\t')
                            .ToArray());
                }
            }
            // A null input returns an empty string. Whitespace is trimmed after the control
            // characters are removed, so leading and trailing line breaks are dropped as well.
            return value?.Trim() ?? String.Empty;
        }

        #endregion Values
    }
}
