// Replaces the maker's UnderlinedComboBox (Dravoto.Themes): a plain ComboBox with the default
// ComboBox style instead of the maker's underlined look.
using System.Windows.Controls;

namespace Dravoto.Themes
{
    public class UnderlinedComboBox : ComboBox
    {
    }
}
