/*
 * One folder node of the work/package comparison tree, holding its file entries, child folders,
 * its path relative to the work root, and flags for where it exists and whether it was backed up.
 */
namespace ElteBex.Api.Files
{
    using System.Linq;
    using System.Collections.Generic;

    public class InfoPath
    {
        public InfoPath Parent { get; }

        public List<InfoPath> Directories { get; } = new List<InfoPath>();

        public List<InfoFile> Files { get; } = new List<InfoFile>();

        public InfoPath(InfoPath parent)
        {
            this.Parent = parent;
        }

        public string RelativePath { get; set; }

        public bool IsOnWork { get; set; }

        public bool IsOnInstall { get; set; }

        public bool IsOnSaved { get; set; }

        /// <summary>
        /// Empties the whole subtree depth-first before dropping its own child list.
        /// </summary>
        public void Clear()
        {
            this.Files.Clear();
            foreach (InfoPath infoPath in this.Directories)
            {
                infoPath.Clear();
            }

            this.Directories.Clear();
        }

        /// <summary>
        /// Counts the files marked IsOnSaved here and in every descendant; the folders' own flags
        /// are not counted.
        /// </summary>
        public int Saved()
        {
            return this.Files.Count(f => f.IsOnSaved) + this.Directories.Sum(d => d.Saved());
        }
    }
}
