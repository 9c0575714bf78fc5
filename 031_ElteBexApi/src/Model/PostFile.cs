/*
 * Read loads each line of Constants.UoPostFilePath into Files and returns null when the file is
 * missing; Files can be set only inside the class.
 */
using System.IO;
using ElteBex.Api.Utils;

namespace ElteBex.Api.Model
{
    public class PostFile
    {
        // =============================================================
        public string[] Files { get; private set; }

        // =============================================================
        public static PostFile Read()
        {
            if (!File.Exists(Constants.UoPostFilePath))
                return null;

            return new PostFile
                   {
                       Files = File.ReadAllLines(Constants.UoPostFilePath)
                   };
        }
    }
}
