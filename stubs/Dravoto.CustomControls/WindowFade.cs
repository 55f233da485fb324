// Part of the replacement of the maker's Dravoto.CustomControls library: the fade used by
// NonRectWindow and PopupMessage, a short opacity animation on the window followed by Close().
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Dravoto.CustomControls
{
    internal static class WindowFade
    {
        public static void FadeAndClose(Window window)
        {
            var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(200));
            fade.Completed += (sender, e) => window.Close();
            window.BeginAnimation(UIElement.OpacityProperty, fade);
        }
    }
}
