using System.Windows;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The password dialog of the parental control. Shown with ShowDialog: OkCommand sets
    /// DialogResult true through ViewRegistry, Cancel (IsCancel) sets it false.
    /// </summary>
    public partial class LockAdultSitesView : Window
    {
        private readonly LockAdultSitesViewModel _viewModel;

        public LockAdultSitesView(LockAdultSitesViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = passwordBox.Password;
        }

        private void ShowPasswordUnchecked(object sender, RoutedEventArgs e)
        {
            // The plain text box may have changed the password while it was shown.
            passwordBox.Password = _viewModel.Password;
        }
    }
}
