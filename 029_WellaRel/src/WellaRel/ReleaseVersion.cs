/*
 * Holds a release's date and version as plain strings, registered for COM with a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace WellaRel
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E81A5428-0E58-4889-BFF3-573C600DB540")]
    [Serializable()]
    public class ReleaseVersion : VersionInterface
    {
        /// <summary>
        /// Stored as text, so no date format is checked.
        /// </summary>
        public string ReleaseDate { get; set; }
        public string Version { get; set; }
    }

}
