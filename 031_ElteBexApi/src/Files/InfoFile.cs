/*
 * One file entry in the comparison tree: its name, its comparison status, whether it sits in the
 * backup now, and its path relative to the work root through its parent folder.
 */
namespace ElteBex.Api.Files
{
    using System.IO;

    public class InfoFile
    {
        public InfoPath Parent { get; }

        public InfoFile(InfoPath parent)
        {
            this.Parent = parent;
        }

        public string PureFileName { get; set; }

        public StatusFile Status { get; set; }

        public bool IsOnSaved { get; set; }

        public string FullRelativePath
        {
            get { return Path.Combine(this.Parent.RelativePath, this.PureFileName); }
        }
    }
}
