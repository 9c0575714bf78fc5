using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace ElteBex.Api.Install;

/// <summary>
/// Describes a command line, that is run after install.
/// </summary>
public class RunInfo
{
    /// <summary>
    /// These path placeholders are matched case-sensitively and only as a leading prefix of
    /// FileName.
    /// </summary>
    public const string AppPrefix = "{app}";
    public const string TempPrefix = "{tmp}";
    public const string SysPrefix = "{sys}";

    /// <summary>
    /// Filename of *.exe to execute
    /// </summary>
    [XmlAttribute]
    [DefaultValue("")]
    public string FileName { get; set; }

    /// <summary>
    /// Command line parameter for <seealso cref="FileName"/>
    /// </summary>
    [XmlAttribute]
    [DefaultValue("")]
    public string Parameters { get; set; } = string.Empty;

    /// <summary>
    /// Only run in ServerMode, setting this to true
    /// </summary>
    [XmlAttribute]
    [DefaultValue(false)]
    public bool IsServer { get; set; }

    /// <summary>
    /// Defaults to false.
    /// </summary>
    [XmlAttribute]
    [DefaultValue(false)]
    public bool IfExist { get; set; }



    /// <summary>
    /// Signals if command will be run in System directory
    /// </summary>
    public bool IsSystem { get { return FileName.StartsWith(SysPrefix); } }


    /// <summary>
    /// Removes the prefix and the separator after it, so "{app}\x.exe" becomes "x.exe". A bare
    /// "{app}" without a separator is returned unchanged. Replace also removes later copies of the
    /// same text.
    /// </summary>
    public string PurePath()
    {
        if (FileName.StartsWith(AppPrefix)) return FileName.Replace(AppPrefix + Path.DirectorySeparatorChar, string.Empty);
        if (FileName.StartsWith(TempPrefix)) return FileName.Replace(TempPrefix + Path.DirectorySeparatorChar, string.Empty);
        if (FileName.StartsWith(SysPrefix)) return FileName.Replace(SysPrefix + Path.DirectorySeparatorChar, string.Empty);
        return FileName;
    }



    /// <summary>
    /// Returns the true command line filename for the given temporary directory.
    /// Replaces <seealso cref="AppPrefix"/> in FileName with the application path.
    /// Replaces <seealso cref="TempPrefix"/> in FileName with value of parameter tmpPath.
    /// Replaces <seealso cref="SysPrefix"/> in FileName with the system directory.
    /// </summary>
    /// <param name="tmpPath">Temporary path.</param>
    /// <returns>FileName with its prefix replaced.</returns>
    public string FullPath(string tmpPath)
    {
        // Only the prefix is swapped and the separator stays, so "{tmp}\setup.exe" with tmpPath
        // "C:\T" gives "C:\T\setup.exe". FileName must not be null.
        if (FileName.StartsWith(AppPrefix))
        {
            return FileName.Replace(AppPrefix, Constants.UniversalCprPath);
        }

        if (FileName.StartsWith(TempPrefix))
        {
            return FileName.Replace(TempPrefix, tmpPath);
        }

        if (FileName.StartsWith(SysPrefix))
        {
            return FileName.Replace(SysPrefix, Environment.GetFolderPath(Environment.SpecialFolder.System));
        }

        return FileName;
    }
    /// <summary>
    /// The placeholders may appear anywhere in Parameters, but only the first kind found is
    /// replaced, checking {app} before {tmp} and {tmp} before {sys}. Any other placeholder kind is
    /// left as text.
    /// </summary>
    public string FullParameter(string tmpPath)
    {
        if (Parameters.Contains(AppPrefix))
        {
            return Parameters.Replace(AppPrefix, Constants.UniversalCprPath);
        }

        if (Parameters.Contains(TempPrefix))
        {
            return Parameters.Replace(TempPrefix, tmpPath);
        }

        if (Parameters.Contains(SysPrefix))
        {
            return Parameters.Replace(SysPrefix, Environment.GetFolderPath(Environment.SpecialFolder.System));
        }

        return Parameters;
    }
}
