// Replaces the maker's Common library (Common.Tools.FileExtensions): the file dialog filter for
// one extension, e.g. ".mp4" -> "MP4 files (*.mp4)|*.mp4".
namespace Common.Tools
{
    public static class FileExtensions
    {
        public static string GetDialogFilter(string extension)
        {
            string bare = extension.TrimStart('.');
            return bare.ToUpperInvariant() + " files (*." + bare + ")|*." + bare;
        }
    }
}
