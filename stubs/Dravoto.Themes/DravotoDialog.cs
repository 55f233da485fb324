// Replaces the maker's DravotoDialog (Dravoto.Themes): shows a standard WPF MessageBox instead
// of the maker's themed dialog.
using System.Windows;

namespace Dravoto.Themes
{
    public static class DravotoDialog
    {
        public static MessageBoxResult Show(string title, string text)
        {
            return MessageBox.Show(text, title);
        }
    }
}
