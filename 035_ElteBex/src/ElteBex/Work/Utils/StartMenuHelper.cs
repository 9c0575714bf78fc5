/*
 * Deletes a shortcut file or a program-menu folder by looking for the same relative name under
 * each given special folder in turn, the common folder first and then the user's. Both public
 * methods share one routine that differs only in whether it looks for a file or a folder.
 */
using System;
using System.IO;
using ElteBex.Api.Utils;

namespace ElteBex.Work.Utils
{
    /// <summary>
    /// Removes shortcuts from the desktops and the program menus of all users and of the current
    /// user. False with an empty error means there was nothing to remove.
    /// </summary>
    public static class StartMenuHelper
    {
        public static bool DeleteDesktopShortcut(string name, out string error)
        {
            // .lnk is added unless the name already ends with it in any case, so both "App" and
            // "App.LNK" are accepted.
            var fileName = name.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase) ? name : name + ".lnk";
            return Delete(fileName, false, out error, Environment.SpecialFolder.CommonDesktopDirectory, Environment.SpecialFolder.DesktopDirectory);
        }

        public static bool DeleteProgramMenu(string groupName, out string error)
        {
            return Delete(groupName, true, out error, Environment.SpecialFolder.CommonPrograms, Environment.SpecialFolder.Programs);
        }

        private static bool Delete(string name, bool isFolder, out string error, params Environment.SpecialFolder[] folders)
        {
            error = string.Empty;
            var found = false;
            try
            {
                foreach (var folder in folders)
                {
                    var root = Environment.GetFolderPath(folder);
                    // Both locations are tried, so an item present for all users and for the
                    // current user is removed from both.
                    if (string.IsNullOrEmpty(root)) continue;   // no such folder on this system
                    var path = Path.Combine(root, name);
                    if (isFolder && Directory.Exists(path))
                    {
                        // The recursive delete removes the group folder together with every
                        // shortcut and subfolder in it.
                        Directory.Delete(path, true);
                        found = true;
                    }
                    else if (!isFolder && File.Exists(path))
                    {
                        File.Delete(path);
                        found = true;
                    }
                }
                // Returns true if at least one location held the item. A failure partway keeps the
                // deletions already made, returns false and puts the message in error.
                return found;
            }
            catch (Exception e)
            {
                error = e.InnerMessage();
                return false;
            }
        }
    }
}
