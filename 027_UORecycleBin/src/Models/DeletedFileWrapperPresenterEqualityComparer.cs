/*
 * Treats two presenters as the same deleted file when user, relative path and deletion time all
 * match; hashing on the path alone keeps equal items in one bucket.
 */
using System.Collections.Generic;

namespace UO_Recycle_Bin.Models
{
    internal class DeletedFileWrapperPresenterEqualityComparer : IEqualityComparer<DeletedFileWrapperPresenter>
    {
        public bool Equals(DeletedFileWrapperPresenter x, DeletedFileWrapperPresenter y)
        {
            return x.UserName == y.UserName
                && x.DocumentFileRelativePath == y.DocumentFileRelativePath
                && x.DeletedTime == y.DeletedTime;
        }

        public int GetHashCode(DeletedFileWrapperPresenter obj)
        {
            return obj.DocumentFileRelativePath.GetHashCode();
        }
    }
}
