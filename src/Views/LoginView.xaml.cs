using System.Windows;
using System.Windows.Input;
using Common.Mediator;
using Dravoto.CustomControls;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The login window for a private video; the caller sets a LoginViewModel as DataContext,
    /// which closes the window through ViewRegistry.
    /// </summary>
    public partial class LoginView : NonRectWindow
    {
        public LoginView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
            // A closed window cancels its attempt, so its view model ignores later Login answers.
            Closed += (sender, e) => ((LoginViewModel)DataContext).CancelCommand.Execute(null);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)DataContext).UpdatePasswordCommand.Execute(passwordBox);
        }

        /// <summary>
        /// Every key press and release reports the caps-lock state, so the warning follows the
        /// key while the window has focus.
        /// </summary>
        private void CapsLockKeyEvent(object sender, KeyEventArgs e)
        {
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CapsLock, Keyboard.IsKeyToggled(Key.CapsLock));
        }
    }
}
