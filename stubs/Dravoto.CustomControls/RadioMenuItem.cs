// Replaces the maker's RadioMenuItem (Dravoto.CustomControls): a plain MenuItem with the default
// MenuItem style; the program only adds items to it and hides it.
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    public class RadioMenuItem : MenuItem
    {
    }
}
