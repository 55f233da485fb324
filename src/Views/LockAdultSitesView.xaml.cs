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
        public LockAdultSitesView(LockAdultSitesViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
