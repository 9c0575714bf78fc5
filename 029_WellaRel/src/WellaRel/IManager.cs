/*
 * Declares two COM-visible interfaces. IManager holds the calls made on Manager, and
 * VersionInterface is a settable pair of release date and version texts.
 */
using System.Runtime.InteropServices;

namespace WellaRel
{
    /// <summary>
    /// What COM clients call on Manager.
    /// </summary>
    [ComVisible(true)]
    public interface IManager
    {
        /// <summary>
        /// Callers that leave out expiryDaysleft get 15.
        /// </summary>
        void Check(string serverName, string dataBaseName, string associatedAppName, int expiryDaysleft = 15);
        void UpdateReleaseDate(string releaseDate);
        ReleaseVersion GetReleaseVersion();
        bool CheckNewVersion(string exeFileName, string sqlServer, bool forced);
    }

    [ComVisible(true)]
    public interface VersionInterface
    {
        string ReleaseDate { get; set; }
        string Version { get; set; }
    }
}
