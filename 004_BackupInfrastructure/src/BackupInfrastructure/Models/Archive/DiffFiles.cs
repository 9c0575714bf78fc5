/*
 * Records which files were added, updated or deleted relative to a base archive, and merges two
 * such records that share that base. The records are read from and written to XML files through
 * CommonConfiguration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BackupInfrastructure.Models.Archive
{
    public class DiffFileInfo
    {
        public string RelativePath { get; set; }
        public DateTime FileDateTime { get; set; } = DateTime.MinValue;
    }

    public class DiffFiles
    {
        public string BaseArchiveFileName { get; set; }
        public DateTime TimeStamp { get; set; }

        public List<DiffFileInfo> Added { get; private set; } = new List<DiffFileInfo>();
        public List<DiffFileInfo> Updated { get; private set; } = new List<DiffFileInfo>();
        public List<DiffFileInfo> Deleted { get; private set; } = new List<DiffFileInfo>();

        /// <summary>
        /// Both records must name the same non-empty base archive, compared case-sensitively, while
        /// file paths match case-insensitively. The result keeps this record's TimeStamp. Added
        /// keeps own entries that other lacks. Deleted keeps own entries that other lacks, plus
        /// other's Added entries absent from own Added. Updated keeps own entries that other lacks
        /// or holds with an older time. E.g. own Added {a,b} and other Added {b,c} give Added {a}
        /// and c in Deleted. Union compares DiffFileInfo by reference.
        /// </summary>
        public DiffFiles ApplyOther(DiffFiles other)
        {
            if (string.IsNullOrEmpty(BaseArchiveFileName))
                throw new ArgumentOutOfRangeException(nameof(BaseArchiveFileName), "self empty!");
            if (string.IsNullOrEmpty(other.BaseArchiveFileName))
                throw new ArgumentOutOfRangeException(nameof(BaseArchiveFileName), "other empty!");
            if (!string.Equals(BaseArchiveFileName, other.BaseArchiveFileName))
                throw new Exception("Can`t apply diffs '" + other.BaseArchiveFileName + "' to '" + BaseArchiveFileName + "'!");
            
            return new DiffFiles
            {
                BaseArchiveFileName = BaseArchiveFileName,
                TimeStamp = TimeStamp,
                Added = Added
                    .Where(f => other.Added.All(o => !string.Equals(f.RelativePath, o.RelativePath, StringComparison.InvariantCultureIgnoreCase)))
                    .ToList(),
                Deleted = Deleted
                    .Where(f => other.Deleted.All(o => !string.Equals(f.RelativePath, o.RelativePath, StringComparison.InvariantCultureIgnoreCase)))
                    .Union(other.Added
                        .Where(f => Added.All(o => !string.Equals(f.RelativePath, o.RelativePath, StringComparison.InvariantCultureIgnoreCase))))
                    .ToList(),
                Updated = Updated
                    .Where(f => other.Updated.All(o => !string.Equals(f.RelativePath, o.RelativePath, StringComparison.InvariantCultureIgnoreCase) || f.FileDateTime > o.FileDateTime))
                    .ToList()
            };
        }

        public void SaveToFile(string fileName) => CommonConfiguration.SaveObjectToXmlFile(this, fileName);

        /// <summary>
        /// Returns null when the file is absent, which SetDiffs in BackupCatalogInfo treats as no
        /// earlier diffs.
        /// </summary>
        public static DiffFiles LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName)) return null;
            return CommonConfiguration.LoadObjectFromXmlFile<DiffFiles>(fileName);
        }
    }

    public class LiteFileInfo
    {
        public string FullName { get; set; }
        public DateTime LastWriteTime { get; set; }
        public string EntryName { get; set; }
        public string ZipDirectoryName { get; set; }
    }
}
