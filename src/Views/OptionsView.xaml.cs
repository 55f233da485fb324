using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VideoDownloader.Enums;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The options window: stored accounts (CredentialsViewModel), popups, tray and the parental
    /// control. The settings are saved when it closes.
    /// </summary>
    public partial class OptionsView : Window
    {
        public OptionsView(CredentialsViewModel credentials)
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
            DataContext = credentials;
            UpdateParentalControlButtons();
        }

        /// <summary>
        /// Lock is offered while no master password is set, Unlock once one is.
        /// </summary>
        private void UpdateParentalControlButtons()
        {
            bool isLocked = !string.IsNullOrEmpty(UserSettings.Instance.MasterPassword);
            btnLock.Visibility = isLocked ? Visibility.Collapsed : Visibility.Visible;
            btnUnlock.Visibility = isLocked ? Visibility.Visible : Visibility.Collapsed;
        }

        private void LockClick(object sender, RoutedEventArgs e)
        {
            var viewModel = new LockAdultSitesViewModel(LockViewModelState.Lock);
            if (new LockAdultSitesView(viewModel) { Owner = this }.ShowDialog() == true)
            {
                UserSettings.Instance.MasterPassword = viewModel.Password;
                UserSettings.Instance.SaveToRegistry();
                UpdateParentalControlButtons();
            }
        }

        private void UnlockClick(object sender, RoutedEventArgs e)
        {
            var viewModel = new LockAdultSitesViewModel(LockViewModelState.Unlock);
            if (new LockAdultSitesView(viewModel) { Owner = this }.ShowDialog() == true)
            {
                UserSettings.Instance.MasterPassword = string.Empty;
                UserSettings.Instance.SaveToRegistry();
                UpdateParentalControlButtons();
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OptionsViewClosed(object sender, System.EventArgs e)
        {
            // Keeps the checkboxes and the account list edited in this window.
            UserSettings.Instance.SaveToRegistry();
        }
    }

    /// <summary>
    /// Binds a PasswordBox's password (PasswordBox.Password is not a dependency property) both
    /// ways: typing writes the bound value, and a value set by the view model (a reset after an
    /// account is added, a cancelled edit) refills the box.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssistant),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundPasswordChanged));

        static PasswordBoxAssistant()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(PasswordChanged));
        }

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PasswordBox)d;
            string value = (string)e.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (BindingOperations.IsDataBound(box, BoundPasswordProperty))
            {
                SetBoundPassword(box, box.Password);
            }
        }
    }
}
