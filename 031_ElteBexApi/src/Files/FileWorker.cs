/*
 * Compares the working application tree under Constants.UniversalCprPath with the unpacked
 * package's "app" folder, then backs up, restores or deploys files based on that comparison.
 * Analize must run first: it builds the InfoPath/InfoFile tree whose file statuses drive the
 * counting, saving and deploying steps. SaveWorkDiffFiles moves old and differing work files into
 * a backup folder and marks each one IsOnSaved. RestoreSavedWorkDiffFiles moves the marked files
 * back. WorkDeployFiles copies new and differing files from the package and records each target in
 * InstalledFiles. Static helpers list the executables under the work root and find their running
 * processes.
 */
namespace ElteBex.Api.Files
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;                  
    using System.IO;
    using ElteBex.Api.Install;
    using ElteBex.Api.Utils;
    using static ElteBex.Api.Visual.Delegates;

    public class FileWorker
    {
        /// <summary>
        /// When false, AnalizePath skips each package subfolder whose matching ListSources entry in
        /// _mainScript is marked IsServer.
        /// </summary>
        private readonly bool _isServer;

        private readonly MainScript _mainScript;

        /// <summary>
        /// Root of the unpacked package; the three Install*Path properties below derive from it,
        /// e.g. root\app, root\tmp and root\tmp\sql.
        /// </summary>
        private readonly string _unarchivedPath;
        /// <summary>
        /// Set to the backup folder by SaveWorkDiffFiles and reset to empty by
        /// ClearSavedWorkDiffFiles. RestoreWorkDirectory builds its source paths from it, so it
        /// must still hold the backup folder when a restore runs.
        /// </summary>
        public string SaveWorkPath;

        /// <summary>
        /// Full work paths of the files copied by WorkDeployPath, appended in copy order; nothing
        /// in this class clears it.
        /// </summary>
        public readonly List<string> InstalledFiles = new List<string>();

        /// <summary>
        /// Root of the comparison tree; null until Analize first runs and replaced on each later
        /// call.
        /// </summary>
        public InfoPath InfoPath { get; private set; }

        public string InstallPath
        {
            get { return _unarchivedPath; }
        }

        public string InstallSourcePath
        {
            get { return Path.Combine(_unarchivedPath, "app"); }
        }

        public string InstallTempPath
        {
            get { return Path.Combine(_unarchivedPath, "tmp"); }
        }

        public string InstallSqlPath
        {
            get { return Path.Combine(this.InstallTempPath, "sql"); }
        }

        public FileWorker(bool isServer, MainScript mainScript, string unarchivePath)
        {
            this._isServer = isServer;
            this._mainScript = mainScript;
            this._unarchivedPath = unarchivePath;
        }

        /// <summary>
        /// The old tree is emptied before it is replaced. The root node's RelativePath comes from
        /// GetRelativePath(root, root), which returns empty because the lengths are equal, so every
        /// child path is relative to the work root.
        /// </summary>
        public void Analize(Add2Log add2Log)
        {
            this.InfoPath?.Clear();
            this.InfoPath = new InfoPath(null);

            this.AnalizePath(this.InfoPath, Constants.UniversalCprPath, this.InstallSourcePath, add2Log);
        }

        /// <summary>
        /// Cuts core plus one separator off the front of path, or only core when core already ends
        /// with a separator. Example: core "C:\App" (6 chars) and path "C:\App\bin" give folderPos
        /// 7 and the result "bin". Only the lengths are compared, so path is assumed to start with
        /// core; a path no longer than core yields empty.
        /// </summary>
        private static string GetRelativePath(string core, string path)
        {
            int folderPos = core.EndsWith(string.Format("{0}", Path.DirectorySeparatorChar))
                ? core.Length
                : core.Length + 1;
            if (path.Length > core.Length)
            {
                return path.Substring(folderPos, path.Length - folderPos);
            }

            return string.Empty;
        }

        /// <summary>
        /// Fills one node with the files of a work/package folder pair, then recurses into the
        /// package subfolders. Work files get their statuses from the comparison, and package-only
        /// files are added as NewFile. Subfolders that exist only in work are never visited, so
        /// their contents never enter the tree.
        /// </summary>
        private void AnalizePath(InfoPath infoPath, string workPath, string installPath, Add2Log add2Log)
        {
            // Only the root arrives without a RelativePath; child nodes receive theirs from the
            // recursion below.
            if (string.IsNullOrEmpty(infoPath.RelativePath))
            {
                infoPath.RelativePath = GetRelativePath(Constants.UniversalCprPath, workPath);
            }

            // Both flags are read from the disk here, so the IsOnInstall preset on child nodes is
            // confirmed again.
            infoPath.IsOnWork = Directory.Exists(workPath);
            infoPath.IsOnInstall = Directory.Exists(installPath);

            // Узнаём файлы которые уже установлены
            if (infoPath.IsOnWork)
            {
                foreach (string srcFilePath in Directory.GetFiles(workPath))
                {
                    string purefilename = Path.GetFileName(srcFilePath);
                    // A work file starts as OldFile (present only in work) and keeps that status
                    // unless a package copy with the same name exists or a skip rule applies.
                    InfoFile info = new InfoFile(infoPath) { PureFileName = purefilename, Status = StatusFile.OldFile };

                    string result = Path.Combine(installPath, purefilename);
                    if (infoPath.IsOnInstall && File.Exists(result))
                    {
                        try
                        {
                            bool equal = FileHelper.IsFilesEqual(srcFilePath, result);
                            // Identical content gives Equal. A differing file with a .tlb,
                            // .log4net, .log or .txt extension, or one listed in
                            // Constants.SkipFiles (case-insensitive), gives SkipFile, so it is
                            // neither backed up nor redeployed. Any other difference gives
                            // NotEqual. .mrt is not in this list, so a differing .mrt becomes
                            // NotEqual.
                            info.Status = equal
                                                 ? StatusFile.Equal
                                                 : (purefilename.ToLower().EndsWith(".tlb") ||
                                                    purefilename.ToLower().EndsWith(".log4net") ||
                                                    purefilename.ToLower().EndsWith(".log") ||
                                                    purefilename.ToLower().EndsWith(".txt") ||
                                                    Constants.SkipFiles.Any(
                                                        s => s.Equals(purefilename, StringComparison.InvariantCultureIgnoreCase))
                                                      ? StatusFile.SkipFile
                                                      : StatusFile.NotEqual);
                        }
                        catch (Exception exception)
                        {
                            // A failed comparison is logged with the error flag set and treated as
                            // NotEqual, so the file is still backed up and replaced.
                            add2Log?.Invoke(
                                @"File '" + srcFilePath +
                     @"': " + UpdateUtils.ExtendedMessage(exception), true);
                            info.Status = StatusFile.NotEqual;
                        }
                    }
                    else
                    {
                        // Work-only files of these kinds, and every work-only file whose work path
                        // contains the literal folder marker checked below, become SkipFile
                        // instead of OldFile. The save step therefore leaves them in place.
                        if (purefilename.ToLower().EndsWith(".tlb") ||
                            purefilename.ToLower().EndsWith(".log4net") ||
                            purefilename.ToLower().EndsWith(".log") ||
                            purefilename.ToLower().EndsWith(".txt") ||
                            purefilename.ToLower().EndsWith(".mrt") ||
                            Constants.SkipFiles.Any(
                                s => s.Equals(purefilename, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            info.Status = StatusFile.SkipFile;
                        }
                        else if (workPath.Contains("TELUSeClaims"))
                        {
                            info.Status = StatusFile.SkipFile;
                        }
                    }
                    // Every work file is recorded, whatever its status, so the NewFile pass below
                    // can match against the full list.
                    infoPath.Files.Add(info);
                }
            }

            // Узнаём файлы которые будут установлены
            if (infoPath.IsOnInstall)
            {
                try
                {
                    // Package files whose names match no entry already in this node are added as
                    // NewFile. The names are compared case-insensitively by upper-casing both
                    // sides.
                    InfoFile[] array = Directory.GetFiles(installPath)
                       .Where(f => infoPath.Files.All(t => t.PureFileName.ToUpper() != Path.GetFileName(f).ToUpper()))
                       .Select(f => new InfoFile(infoPath) { Status = StatusFile.NewFile, PureFileName = Path.GetFileName(f) }).ToArray();
                    if (array.Any())
                    {
                        infoPath.Files.AddRange(array);
                    }
                }
                catch (Exception exception)
                {
                    add2Log?.Invoke("GetFiles in '" + installPath + "': " + exception.Message, true);
                    // A listing failure is logged and rethrown, which aborts the whole Analize
                    // call.
                    throw;
                }
            }

            // И рекурсивно загружаем вложенные папки
            if (infoPath.IsOnInstall)
            {
                try
                {
                    foreach (string installDir in Directory.GetDirectories(installPath))
                    {
                        // The name is taken relative to InstallSourcePath, e.g.
                        // InstallSourcePath\bin\x gives "bin\x". The same value is reused to build
                        // the matching work path under UniversalCprPath.
                        string innerDir = GetRelativePath(this.InstallSourcePath, installDir);

                        // Если мы делаем это на клиенте, то нужно пропустить папки сервера
                        if (!_isServer)
                        {
                            // DestDir must equal the whole relative path, compared
                            // case-insensitively. A folder with no matching entry is always
                            // analysed.
                            SourceDescription findedSourceDescription = this._mainScript.ListSources.FirstOrDefault(s =>
                                s.DestDir.Equals(innerDir, StringComparison.InvariantCultureIgnoreCase));
                            if (findedSourceDescription != null && findedSourceDescription.IsServer)
                            {
                                continue;
                            }
                        }

                        // The child is attached before the recursion, so its files and subfolders
                        // are filled in place.
                        InfoPath newInfoPath = new InfoPath(infoPath) { RelativePath = innerDir, IsOnInstall = true };
                        infoPath.Directories.Add(newInfoPath);
                        AnalizePath(newInfoPath, Path.Combine(Constants.UniversalCprPath, newInfoPath.RelativePath), installDir, add2Log);
                    }
                }
                catch (Exception exception)
                {
                    add2Log?.Invoke("GetDirectories in '" + installPath + "': " + exception.Message, true);
                    throw;
                }
            }
        }

        /// <summary>
        /// Full paths of every .exe under the work root, depth-first, with a folder's own files
        /// before its subfolders. The result is empty when the root does not exist.
        /// </summary>
        public static string[] GetApplications()
        {
            List<string> bufResult = new List<string>();
            GetPathApplications(bufResult, Constants.UniversalCprPath);
            return bufResult.ToArray();
        }

        private static void GetPathApplications(List<string> res, string sourcePath)
        {
            if (!Directory.Exists(sourcePath))
            {
                return;
            }

            string[] bufResult = Directory.GetFiles(sourcePath, "*.exe").ToArray();
            if (bufResult.Any())
            {
                res.AddRange(bufResult);
            }
            foreach (string d in Directory.GetDirectories(sourcePath))
            {
                GetPathApplications(res, d);
            }
        }

        public static Process[] GetAppRunning(string[] allApps)
        {
            // The three server executables are excluded by exact, case-insensitive path match
            // before the remaining paths are handed to GetMyProcesses.
            return UpdateUtils.GetMyProcesses(allApps.Where(a =>
                !a.Equals(Constants.UoServiceServerFilePath, StringComparison.InvariantCultureIgnoreCase)
                && !a.Equals(Constants.UoServerPathFilePath, StringComparison.InvariantCultureIgnoreCase)
                && !a.Equals(Constants.ElteBexServerFilePath, StringComparison.InvariantCultureIgnoreCase)
                ).ToArray());
        }

        public static Process GetServiceRunning(string path)
        {
            // Returns the first process GetMyProcesses reports for this one path, or null when it
            // reports none.
            return UpdateUtils.GetMyProcesses(new[] { path }).FirstOrDefault();
        }

        /// <summary>
        /// Counts the same OldFile and NotEqual entries that SaveWorkDirectory moves, in the same
        /// IsOnWork folders, so the result can serve as its progress total.
        /// </summary>
        public int CalcSaveWorkDiffFiles()
        {
            int diffFilesCnt = 0;
            CalcSaveWorkDirectory(this.InfoPath, ref diffFilesCnt);
            return diffFilesCnt;
        }

        private static void CalcSaveWorkDirectory(InfoPath infoPath, ref int result)
        {
            result += infoPath.Files.Count(
                f => f.Status == StatusFile.OldFile || f.Status == StatusFile.NotEqual);

            foreach (InfoPath d in infoPath.Directories.Where(d => d.IsOnWork))
            {
                CalcSaveWorkDirectory(d, ref result);
            }
        }

        public bool SaveWorkDiffFiles(IncreaseProgress cbIncreaseProgress, out string error)
        {
            // The backup location is fixed. An existing folder is passed to
            // UpdateUtils.ClearDirectory; otherwise the folder is created.
            this.SaveWorkPath = Path.Combine("C:\\Temp\\", "_saveWorked");

            if (Directory.Exists(this.SaveWorkPath))
            {
                UpdateUtils.ClearDirectory(this.SaveWorkPath, true);
            }
            else
            {
                Directory.CreateDirectory(this.SaveWorkPath);
            }

            return this.SaveWorkDirectory(cbIncreaseProgress, this.InfoPath, out error);
        }

        /// <summary>
        /// Moves each OldFile and NotEqual file from work to the same relative place under
        /// SaveWorkPath. The first failure returns false with a message. Files already moved stay
        /// moved and marked IsOnSaved, so RestoreSavedWorkDiffFiles can still undo a partial save.
        /// </summary>
        private bool SaveWorkDirectory(IncreaseProgress cbIncreaseProgress, InfoPath infoPath, out string error)
        {
            foreach (InfoFile file in infoPath.Files
               .Where(f => f.Status == StatusFile.OldFile || f.Status == StatusFile.NotEqual).ToArray())
            {
                string srcPath = Path.Combine(Constants.UniversalCprPath, infoPath.RelativePath, file.PureFileName);
                string dstPath = Path.Combine(this.SaveWorkPath, infoPath.RelativePath, file.PureFileName);
                string dstDir = Path.GetDirectoryName(dstPath);
                if (!Directory.Exists(dstDir))
                {
                    try
                    {
                        Directory.CreateDirectory(dstDir);
                    }
                    catch (Exception exception)
                    {
                        error = @"error while creating directory " + dstDir + ": " +
                                UpdateUtils.InnerMessage(exception);
                        return false;
                    }
                }

                try
                {
                    FileServices.FileMove(srcPath, dstPath);
                    // The mark is set only after the move succeeds; restore moves back exactly the
                    // marked files.
                    file.IsOnSaved = true;

                    cbIncreaseProgress?.Invoke(1);
                }
                catch (Exception exception)
                {
                    error = @"error when moving file " + srcPath + " to " + dstPath + ": " +
                            UpdateUtils.InnerMessage(exception);
                    // When the move fails with a cyclic redundancy check message, the work file is
                    // deleted and the loop goes on. The file stays unmarked, so it is neither
                    // restored nor counted by Saved(). The move message in error is replaced with
                    // empty if the rest succeeds.
                    if (exception.Message.Contains("cyclic redundancy check"))
                    {
                        try
                        {
                            //удалим файл с ошибкой
                            FileServices.DeleteFile(srcPath, "");                   
                            //продолжим цикл
                            continue;
                        }
                        catch (Exception e)
                        {
                            error = @"error when deleting file " + srcPath + ": " +
                                    UpdateUtils.InnerMessage(e);
                            return false;
                        }
                    }
                    return false;
                }

            }

            // The walk only enters folders that exist in work, matching CalcSaveWorkDirectory. A
            // failure anywhere in a subtree stops the whole save.
            foreach (InfoPath d in infoPath.Directories.Where(d => d.IsOnWork))
            {
                if (!this.SaveWorkDirectory(cbIncreaseProgress, d, out error))
                {
                    return false;
                }

                // Marked only after the whole subtree has succeeded.
                d.IsOnSaved = true;
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Called once the backup is no longer needed. The finally block empties SaveWorkPath
        /// whether or not the delete worked, so a second call returns true at once and a later
        /// restore no longer points at the backup folder.
        /// </summary>
        public bool ClearSavedWorkDiffFiles(out string error)
        {
            error = string.Empty;
            if (string.IsNullOrEmpty(this.SaveWorkPath))
            {
                return true;
            }

            try
            {
                if (Directory.Exists(this.SaveWorkPath))
                {
                    Directory.Delete(this.SaveWorkPath, true);
                }

                return true;
            }
            catch (Exception exception)
            {
                error = @"error while deleting directory " + this.SaveWorkPath + ": " +
                        UpdateUtils.InnerMessage(exception);
                return false;
            }
            finally
            {
                this.SaveWorkPath = string.Empty;
            }
        }

        public bool RestoreSavedWorkDiffFiles(out string error)
        {
            // Files are moved back before the backup folder is deleted. If the delete fails, error
            // is filled but true is still returned, because every marked file is already back in
            // place.
            if (!this.RestoreWorkDirectory(this.InfoPath, out error))
            {
                return false;
            }

            try
            {
                if (Directory.Exists(this.SaveWorkPath))
                {
                    Directory.Delete(this.SaveWorkPath, true);
                }
            }
            catch (Exception exception)
            {
                error = @"error while deleting directory " + this.SaveWorkPath + ": " +
                        UpdateUtils.InnerMessage(exception);
            }

            return true;
        }

        /// <summary>
        /// Mirror of SaveWorkDirectory with source and destination swapped. It walks marked files
        /// only and clears each mark once that file is handled.
        /// </summary>
        private bool RestoreWorkDirectory(InfoPath infoPath, out string error)
        {
            foreach (InfoFile file in infoPath.Files.Where(f => f.IsOnSaved).ToArray())
            {
                string dstPath = Path.Combine(Constants.UniversalCprPath, infoPath.RelativePath, file.PureFileName);
                string srcPath = Path.Combine(this.SaveWorkPath, infoPath.RelativePath, file.PureFileName);
                string dstDir = Path.GetDirectoryName(dstPath);
                if (!Directory.Exists(dstDir))
                {
                    try
                    {
                        Directory.CreateDirectory(dstDir);
                    }
                    catch (Exception exception)
                    {
                        error = "error while creating directory " + dstDir + ": " +
                                UpdateUtils.InnerMessage(exception);
                        return false;
                    }
                }

                try
                {
                    // A marked file missing from the backup is not moved, but it is still unmarked
                    // so it will not be tried again.
                    if (File.Exists(srcPath))
                    {
                        FileServices.FileMove(srcPath, dstPath);
                    }
                    file.IsOnSaved = false;
                }
                catch (Exception exception)
                {
                    error = "error when moving file " + srcPath + " to " + dstPath + ": " +
                            UpdateUtils.InnerMessage(exception);
                    return false;
                }
            }

            // Every installed subfolder is visited, since one whose own save failed part-way was
            // never marked but may still hold moved files.
            foreach (InfoPath d in infoPath.Directories.Where(d => d.IsOnWork).ToArray())
            {
                if (!this.RestoreWorkDirectory(d, out error))
                {
                    return false;
                }

                d.IsOnSaved = false;
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Counts NewFile and NotEqual entries in folders that exist in the package, which is the
        /// set WorkDeployPath copies when the package file is still present.
        /// </summary>
        public int CalcWorkDeployFiles()
        {
            int filesCnt = 0;
            CalcWorkDeployPath(this.InfoPath, ref filesCnt);
            return filesCnt;
        }

        private static void CalcWorkDeployPath(InfoPath infoPath, ref int result)
        {
            result += infoPath.Files.Count(
                f => f.Status == StatusFile.NewFile || f.Status == StatusFile.NotEqual);

            foreach (InfoPath d in infoPath.Directories.Where(d => d.IsOnInstall).ToArray())
            {
                CalcWorkDeployPath(d, ref result);
            }
        }

        public bool WorkDeployFiles(IncreaseProgress cbIncreaseProgress, out string error)
        {
            return this.WorkDeployPath(cbIncreaseProgress, this.InfoPath, out error);
        }

        /// <summary>
        /// Copies each NewFile and NotEqual file from the package into work, records its target and
        /// reports one progress step per file. Package files that vanished after Analize are
        /// skipped silently. The first failure returns false, and the files already copied stay in
        /// work and in InstalledFiles.
        /// </summary>
        private bool WorkDeployPath(IncreaseProgress cbIncreaseProgress, InfoPath infoPath, out string error)
        {
            string srcWorkPath = Path.Combine(Constants.UniversalCprPath, infoPath.RelativePath);
            if (!Directory.Exists(srcWorkPath))
            {
                // This creates the work folder even when the node copies nothing, so empty package
                // folders appear in work. Unlike the per-file creation below, a failure here
                // surfaces as an exception rather than a false return.
                Directory.CreateDirectory(srcWorkPath);
            }
            foreach (InfoFile file in infoPath.Files
                .Where(f => f.Status == StatusFile.NewFile || f.Status == StatusFile.NotEqual).ToArray())
            {
                string dstWorkPath = Path.Combine(Constants.UniversalCprPath, infoPath.RelativePath, file.PureFileName);
                string srcInstallPath = Path.Combine(this.InstallSourcePath, infoPath.RelativePath, file.PureFileName);
                string dstWorkDir = Path.GetDirectoryName(dstWorkPath);
                if (!Directory.Exists(dstWorkDir))
                {
                    try
                    {
                        Directory.CreateDirectory(dstWorkDir);
                    }
                    catch (Exception exception)
                    {
                        error = @"error while creating directory " + dstWorkDir + ": " +
                                UpdateUtils.InnerMessage(exception);
                        return false;
                    }
                }

                if (File.Exists(srcInstallPath))
                {
                    try
                    {
                        // The existing work copy is deleted first so the copy lands on a free
                        // target.
                        FileServices.DeleteFile(dstWorkPath, "");
                        FileServices.FileCopy(srcInstallPath, dstWorkPath);
                        this.InstalledFiles.Add(dstWorkPath);

                        cbIncreaseProgress?.Invoke(1);
                    }
                    catch (Exception exception)
                    {
                        error = "error while copying file " + srcInstallPath + " to " + dstWorkPath + ": " +
                                UpdateUtils.InnerMessage(exception);
                        return false;
                    }
                }
            }

            foreach (InfoPath d in infoPath.Directories.Where(d => d.IsOnInstall).ToArray())
            {
                if (!this.WorkDeployPath(cbIncreaseProgress, d, out error))
                {
                    return false;
                }
            }

            error = string.Empty;
            return true;
        }
    }
}
