/*
 * Release version and date, both holding non-null zero values until assigned.
 */
using System;

namespace UniversalInfrastructure.Communication.UpdateProcess
{
    [Serializable]
    public class ReleaseShortInfo
    {
        public Version UoSuiteVersion { get; set; } = new Version(0, 0, 0, 0);
        public DateTime ReleaseDate { get; set; } = DateTime.MinValue;
    }
}
