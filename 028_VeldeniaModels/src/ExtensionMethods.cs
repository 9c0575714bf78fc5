/*
 * Extension and static helpers shared across the models: rounding through decimal, formatting a
 * delivery-type label, raw Deflate compression, string trimming and character replacement, reading
 * embedded text resources, UTF-8 Base64 conversion, and flattening an exception chain into one
 * message. Each helper is self-contained and keeps no state. Compress and Decompress are the only
 * pair that depend on each other's format.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Veldenia.Models
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Default for every RoundTo overload: banker's rounding, so a midpoint goes to the even
        /// digit.
        /// </summary>
        public const MidpointRounding RoundType = MidpointRounding.ToEven;

        #region Rounding
        /// <summary>
        /// Rounds in decimal to avoid binary midpoint drift: 2.345 becomes decimal 2.345 and rounds
        /// to 2.34, while 2.355 rounds to 2.36. NaN, infinity or values beyond decimal's range make
        /// the cast throw OverflowException.
        /// </summary>
        public static double RoundTo(this double source, int digits = 2, MidpointRounding round = RoundType) => (double)decimal.Round((decimal)source, digits, round);
        public static double? RoundTo(this double? source, int digits = 2, MidpointRounding round = RoundType) => source == null ? null : (double?)decimal.Round((decimal)source.Value, digits, round);
        public static decimal RoundTo(this decimal source, int digits = 2, MidpointRounding round = RoundType) => decimal.Round(source, digits, round);
        public static decimal? RoundTo(this decimal? source, int digits = 2, MidpointRounding round = RoundType) => source == null ? null : (decimal?)decimal.Round(source.Value, digits, round);
        #endregion

        #region delivery
        private const string TypeDescriptionSms = "SMS";

        /// <summary>
        /// Upper-cases the whole value if it equals "SMS" in any casing, and otherwise lower-cases
        /// it with a capital first letter. For example, "sms" gives "SMS" and "eMAIL" gives
        /// "Email". Null or empty input gives an empty string. Both case conversions use the
        /// current culture.
        /// </summary>
        public static string DeliveryTypeUppercaseFirst(string type)
        {
            if (string.IsNullOrEmpty(type))
                return string.Empty;

            type = type.ToUpper();

            if (type == TypeDescriptionSms)
                return type;

            type = type.ToLower();
            return char.ToUpper(type[0]) + type.Substring(1);
        }
        #endregion

        #region compress
        /// <summary>
        /// Produces raw Deflate data with no zlib or gzip header, so only Decompress or another raw
        /// Deflate reader can read it back.
        /// </summary>
        public static byte[] Compress(this byte[] data)
        {
            var output = new MemoryStream();

            // The DeflateStream must be disposed before ToArray so that its final block is flushed
            // into output. Disposing it also closes output, but ToArray still works on a closed
            // MemoryStream.
            using (DeflateStream dstream = new DeflateStream(output, CompressionLevel.Optimal))
            {
                dstream.Write(data, 0, data.Length);
            }

            return output.ToArray();
        }

        /// <summary>
        /// Input must be raw Deflate data such as Compress produces. Corrupt data makes the read
        /// throw.
        /// </summary>
        public static byte[] Decompress(this byte[] data)
        {
            var input = new MemoryStream(data);
            var output = new MemoryStream();
            using (var dstream = new DeflateStream(input, CompressionMode.Decompress))
            {
                dstream.CopyTo(output);
            }
            return output.ToArray();
        }
        #endregion

        #region strings
        /// <summary>
        /// Returns at most maxLength leading characters, and "" for null. maxLength must not be
        /// negative, or Substring throws.
        /// </summary>
        public static string SafetySubstring(this string str, int maxLength)
            => str?.Substring(0, Math.Min(str.Length, maxLength)) ?? "";

        /// <summary>
        /// Turns each backtick, single quote and double quote into an underscore. A null string
        /// throws.
        /// </summary>
        public static string ReplaceBadSymbols(this string str) 
            => str.Replace("`", "_").Replace("'", "_").Replace(@"""", "_");
        #endregion

        #region get from res
        /// <summary>
        /// Reads a manifest resource as text, by default from this library's assembly. A missing
        /// resource gives a null stream, and that case goes through the thrown exception to the
        /// catch. Any failure returns null rather than throwing.
        /// </summary>
        public static string GetTextFromResource(string resName, Assembly assembly = null)
        {
            try
            {
                using (var stream = (assembly ?? typeof(ExtensionMethods).Assembly)
                    .GetManifestResourceStream(resName))
                using (var reader = new StreamReader(stream ?? throw new InvalidOperationException()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region base64
        public static string Base64Encode(this string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Empty input gives an empty string, but text that is not valid Base64 makes
        /// FromBase64String throw FormatException.
        /// </summary>
        public static string Base64Decode(this string base64EncodedData)
        {
            if (string.IsNullOrEmpty(base64EncodedData))
                return string.Empty;
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
        #endregion

        #region Entity Framework
        /// <summary>
        /// Walks the InnerException chain from the outermost exception and joins messages with
        /// newlines. A null exception gives an empty string.
        /// </summary>
        public static string ExtendedEfMessage(this Exception ex)
        {
            var text = string.Empty;
            while (ex != null)
            {
                // Validation exceptions that carry errors contribute each entity validation
                // message instead of their own general Message.
                if (ex is DbEntityValidationException validationException && (validationException.EntityValidationErrors?.Any() ?? false))
                {
                    foreach (var errors in (ex as DbEntityValidationException).EntityValidationErrors)
                    foreach (var error in errors.ValidationErrors)
                    {
                        // The check is a substring test, so it also skips a message that appears
                        // inside text added earlier.
                        if (text.Contains(error.ErrorMessage)) continue;
                        if (!string.IsNullOrEmpty(text))
                            text += Environment.NewLine;
                        text += error.ErrorMessage;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(text))
                        text += Environment.NewLine;
                    text += ex.Message;
                }
                ex = ex.InnerException;
            }
            return text;
        }
        #endregion
    }
}
