// Replaces the maker's Common library (Common.Tools.FilenameTools): file and folder name helpers
// built on System.IO.
using System.IO;
using System.Linq;

namespace Common.Tools
{
    public static class FilenameTools
    {
        /// <summary>
        /// Creates the folder if it is missing. A path whose last part has an extension is taken
        /// as a file path, and its folder is created.
        /// </summary>
        public static void EnsureFolder(string path)
        {
            string folder = Path.HasExtension(path) ? Path.GetDirectoryName(path) : path;
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public static string RemoveInvalidCharsFromFileName(string fileName)
        {
            return new string(fileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }

        public static string RemoveInvalidCharsFromPath(string path)
        {
            return new string(path.Where(c => !Path.GetInvalidPathChars().Contains(c)).ToArray());
        }

        /// <summary>
        /// Returns the path unchanged when no file is there, else the first free "name (n).ext".
        /// </summary>
        public static string AddIndexToExistingFile(string path)
        {
            if (!File.Exists(path))
            {
                return path;
            }
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            int index = 1;
            string candidate;
            do
            {
                candidate = Path.Combine(folder, name + " (" + index + ")" + extension);
                index++;
            }
            while (File.Exists(candidate));
            return candidate;
        }
    }
}
