/*
 * Walks a directory tree depth first and sets the given attributes on each file in it; the
 * directories themselves keep their attributes.
 */
using System.IO;

namespace TxTemplateLibrary.FileWork.Presets
{
    public static class Common
    {
        public static void SetFileAttributes(string directory, FileAttributes attribute)
        {
            foreach (string filePathName in Directory.GetFiles(directory))
            {
                File.SetAttributes(filePathName, attribute);
            }
            foreach (string dirPath in Directory.GetDirectories(directory))
            {
                SetFileAttributes(dirPath, attribute);
            }
        }
    }
}
