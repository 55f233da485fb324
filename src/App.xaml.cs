using System.Windows;
using VideoDownloader.Services;
using VideoDownloader.ViewModels;
using VideoDownloader.Views;

namespace VideoDownloader
{
    /// <summary>
    /// The start: the main window first, then its view model, which is announced once the window
    /// listens for the panels' view models.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            PopupMessageQueueService.ClosingTime = 5000;
            var view = new MainView();
            var viewModel = new MainViewModel();
            view.DataContext = viewModel;
            viewModel.Announce();
            view.Show();
        }
    }
}
