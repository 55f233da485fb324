// Replaces the maker's NonRectWindow (Dravoto.CustomControls): a plain WPF Window with a fading
// close, a restore, and hide-to-tray through a Windows Forms NotifyIcon, instead of the maker's
// shaped window.
using System;
using System.Windows;

namespace Dravoto.CustomControls
{
    public class NonRectWindow : Window
    {
        private System.Windows.Forms.NotifyIcon _trayIcon;

        public void AnimatedClose()
        {
            WindowFade.FadeAndClose(this);
        }

        /// <summary>
        /// Shows the window again when it was hidden to the tray, and takes it out of the
        /// minimized state.
        /// </summary>
        public void Restore()
        {
            Show();
            WindowState = WindowState.Normal;
            if (_trayIcon != null)
            {
                _trayIcon.Visible = false;
            }
        }

        /// <summary>
        /// From now on minimizing hides the window and shows a tray icon whose click brings it
        /// back. Called on every settings save, so a second call changes nothing.
        /// </summary>
        public void EnableHideToTray()
        {
            if (_trayIcon != null) return;
            _trayIcon = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application };
            _trayIcon.Click += (sender, e) =>
            {
                Restore();
                Activate();
            };
            StateChanged += HideWhenMinimized;
        }

        public void DisableHideToTray()
        {
            if (_trayIcon == null) return;
            StateChanged -= HideWhenMinimized;
            _trayIcon.Dispose();
            _trayIcon = null;
        }

        private void HideWhenMinimized(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                Hide();
                // Taken now: the title is usually set after hiding to the tray is enabled.
                _trayIcon.Text = Title;
                _trayIcon.Visible = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // A NotifyIcon left undisposed stays in the tray after the program ends.
            DisableHideToTray();
            base.OnClosed(e);
        }
    }
}
