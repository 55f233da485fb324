// Replaces the maker's OpenAsDialog (Dravoto.Themes): starts the Windows "Open with" dialog for a
// file through rundll32 instead of the maker's own call.
using System.Diagnostics;

namespace Dravoto.Themes
{
    public static class OpenAsDialog
    {
        public static void ShowDialog(string filePath)
        {
            // OpenAs_RunDLL takes the rest of the command line as the path, unquoted.
            Process.Start("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + filePath);
        }
    }
}
