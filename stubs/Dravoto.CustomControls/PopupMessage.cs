// Replaces the maker's PopupMessage window (Dravoto.CustomControls): a plain topmost WPF Window
// kept out of the taskbar that does not take focus when shown, closed with a short fade.
using System.Windows;

namespace Dravoto.CustomControls
{
    public class PopupMessage : Window
    {
        public PopupMessage()
        {
            Topmost = true;
            ShowInTaskbar = false;
            ShowActivated = false;
        }

        public void AnimatedClose()
        {
            WindowFade.FadeAndClose(this);
        }
    }
}
