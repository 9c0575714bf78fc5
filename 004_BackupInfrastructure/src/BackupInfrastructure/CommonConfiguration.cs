/*
 * Central settings and persistence helpers: fixed paths for the schedule, daily-report and
 * notification XML files, and app.config values with fallbacks. It also provides XmlSerializer
 * load and save used by the model classes, and a reversible string cipher. Encrypt turns a string
 * into space-separated "0xHH" bytes of AES output; Decrypt reverses that and hands back its input
 * unchanged when decryption fails. The fields are static readonly, so app.config is read once,
 * when the class is first used.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace BackupInfrastructure
{
public static class CommonConfiguration
{
	private const string PelterelPath = @"C:\Program Files\Pelterel";
	private static readonly string UniversalCprPath = $@"{PelterelPath}\Universal CPR";

	public static readonly string ScheduleConfigFilename = $@"{UniversalCprPath}\BackupSchedules.xml";
	public static readonly string DailyReportConfigFilename = $@"{UniversalCprPath}\BackupDailyReports.xml";
	public static readonly string NotificationConfigFilename = $@"{UniversalCprPath}\BackupNotifications.xml";

	/// <summary>
	/// AppSettings gives null for a missing key, and these two have no fallback, unlike the
	/// settings below.
	/// </summary>
	public static readonly string DefaultServerInstance = ConfigurationManager.AppSettings["DefaultServerInstance"];
	public static readonly string DefaultDataBaseName = ConfigurationManager.AppSettings["DefaultDataBaseName"];
	public static readonly string DbUserId = ConfigurationManager.AppSettings["DbUserId"] ?? "uouser";
	public static readonly string DbPass = ConfigurationManager.AppSettings["DbPass"] ?? "<db-password>";
	public static readonly string FileTransferRepository = ConfigurationManager.AppSettings["FileTransferRootPath"] ?? $@"{PelterelPath}\UniversalStorageFT\";

	public static readonly string BackupDestinationFolder = ConfigurationManager.AppSettings["BackupDestinationFolder"] ?? @"C:\UOBackup\";
	public static readonly string ZipPerformer = ConfigurationManager.AppSettings["ZipPerformer"] ?? "ionic";

	#region UOV encryption

	/// <summary>
	/// Both arrays are 16 bytes from Guid.ToByteArray, matching AES-128's key size and its 16-byte
	/// IV. Encrypt and Decrypt must use the same pair for values to round-trip.
	/// </summary>
	private static readonly byte[] Key = new Guid("00000000-0000-0000-0000-000000000000").ToByteArray();
	private static readonly byte[] Vector = new Guid("00000000-0000-0000-0000-000000000000").ToByteArray();

	/// <summary>
	/// Unlike SaveObjectToXmlFile, errors such as a missing file or bad XML are thrown to the
	/// caller.
	/// </summary>
	public static T LoadObjectFromXmlFile<T>(string fileName) where T : class
    {
        var loader = new XmlSerializer(typeof(T));
        using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            return loader.Deserialize(fs) as T;
        }
    }

    /// <summary>
    /// FileMode.Create truncates an existing file. The method returns null on success and the
    /// caught exception otherwise. The XmlSerializer constructor runs outside the try, so its
    /// exceptions still throw.
    /// </summary>
    public static Exception SaveObjectToXmlFile<T>(T subject, string fileName)
    {
        var saver = new XmlSerializer(typeof(T));
        try
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                saver.Serialize(fs, subject);
            return null;
        }
        catch (Exception e)
        {
            return e;
        }
    }

    /// <summary>
    /// BinaryWriter prefixes the string with its length, so zero bytes added as padding are later
    /// ignored by BinaryReader.ReadString. PaddingMode.None needs whole 16-byte blocks: DivRem
    /// yields the remainder, so 20 bytes (remainder 4) grow to 32.
    /// </summary>
    public static string Encrypt(string value)
    {
        byte[] meMessageBytes;
        using (var ms = new MemoryStream())
        {
            var writer = new BinaryWriter(ms);
            writer.Write(value);
            meMessageBytes = ms.ToArray();
        }
        int padding;
        Math.DivRem(meMessageBytes.Length, 16, out padding);
        if (padding != 0)
        {
            var res = new byte[meMessageBytes.Length + 16 - padding];
            for (var i = 0; i < meMessageBytes.Length; i++)
                res[i] = meMessageBytes[i];
            meMessageBytes = res;
        }
        var provider = new AesCryptoServiceProvider { Padding = PaddingMode.None };
        using (var transform = provider.CreateEncryptor(Key, Vector))
        {
            using (var stream = new MemoryStream())
            {
                using (var crypting = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                {
                    crypting.Write(meMessageBytes, 0, meMessageBytes.Length);
                    meMessageBytes = stream.ToArray();
                }
            }
        }
        // BitConverter yields "1A-0F-...". Splitting on '-', prefixing each part with " 0x" and
        // trimming gives "0x1A 0x0F ...", the form DecryptString parses.
        return BitConverter.ToString(meMessageBytes).Split('-').Aggregate("", (str1, str2) => str1 + " 0x" + str2).Trim();
    }

    /// <summary>
    /// Null or empty input comes back as is. Any exception from DecryptString, such as from text
    /// not in the hex form, also returns the input unchanged instead of throwing.
    /// </summary>
    public static string Decrypt(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        try
        {
            return DecryptString(value);
        }
        catch
        {
            return value;
        }
    }

    private static bool StringEncrypted(string data)
    {
        if (string.IsNullOrWhiteSpace(data))
            return false;

        var rgx = new Regex(@"^((0x){1}[0-9A-Fa-f]{2} )*((0x){1}[0-9A-Fa-f]{2}){1}$");

        return rgx.IsMatch(data);
    }

    /// <summary>
    /// Every "0x" is dropped and each space-separated pair is read as a hex byte. The bytes are
    /// decrypted with the same key, IV and no padding, and the length-prefixed string is then read,
    /// so trailing zero padding is ignored.
    /// </summary>
    private static string DecryptString(string value)
    {
        var meMessageBytes =
            value
                .Replace("0x", "")
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => Convert.ToByte(e, 16))
                .ToArray();

        var provider = new AesCryptoServiceProvider { Padding = PaddingMode.None };
        using (var transform = provider.CreateDecryptor(Key, Vector))
        {
            using (var ms = new MemoryStream(meMessageBytes))
            {
                using (var crypting = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                {
                    // Without padding, AES maps each 16-byte block to one 16-byte block, so the
                    // output is the same size as the input.
                    var decryptedBytes = new byte[meMessageBytes.Length];
                    crypting.Read(decryptedBytes, 0, decryptedBytes.Length);

                    meMessageBytes = decryptedBytes;
                }
            }
        }

        using (var ms = new MemoryStream(meMessageBytes))
        {
            var reader = new BinaryReader(ms);

            return reader.ReadString();
        }
    }

    #endregion UOV encryption
}
}
