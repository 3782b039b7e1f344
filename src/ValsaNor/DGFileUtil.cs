using System.IO;

namespace ValsaNor
{
    public class DGFileUtil
    {
        public static bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Takes a file path and creates the folder that will hold the file.
        /// </summary>
        public static void CreateDirectoryWhenNotExists(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
