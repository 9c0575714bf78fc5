using System;
using System.Text.RegularExpressions;

namespace MailerSmtp.Utils
{
    public static class ImageHelper
    {
        /// <summary>
        /// Turns every bare CR or LF into CRLF, as SMTP and the mail APIs require; with trimEnd the trailing line breaks go.
        /// </summary>
        public static string PreventBareLineFeed(string text, bool trimEnd)
        {
            if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
            var result = Regex.Replace(text, "\r\n|\r|\n", "\r\n");
            return trimEnd ? result.TrimEnd('\r', '\n') : result;
        }

        /// <summary>
        /// An image as a data URI for an &lt;img src&gt;; the type is read from the image's first bytes.
        /// </summary>
        public static string ConvertImage2String(byte[] image)
        {
            string type = image.Length > 3 && image[0] == 0x89 && image[1] == 0x50 ? "png"
                : image.Length > 3 && image[0] == 0x47 && image[1] == 0x49 ? "gif"
                : image.Length > 3 && image[0] == 0x42 && image[1] == 0x4D ? "bmp"
                : "jpeg";
            return $"data:image/{type};base64,{Convert.ToBase64String(image)}";
        }
    }
}
