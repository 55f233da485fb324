/*
 * Supplies the update-prompt page for this application: its text, image and colour, and an update
 * check against the running assembly's version. AlwaysUpdate always wants to be shown, replaces
 * the real check with a two-second wait that then reports completion, and does nothing on Show or
 * UnShow.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Common.Advertising.Pages.ViewModel;
using FmUpdater;

namespace VideoDownloader.ViewModels
{
    public class UpdatePageViewModel : UpdatePageViewModelBase
    {
        public override string NewVersionIsAvailable
        {
            get { return DravotoVideoDownloader.NewVersionIsAvailableY2MP3C; }
        }

        protected override UpdateStatus GetUpdateStatus(CultureInfo culture)
        {
            // Asks the updater about AppType.Y2Mp3C, passing the running assembly's version and
            // the given culture.
            return AppUpdater.CheckForUpdate(AppType.Y2Mp3C, Assembly.GetExecutingAssembly().GetName().Version, culture);
        }

        public override string ImageSource { get { return "/SelneLix;component/DravotoVideoDownloader/Resources/New-y2mp3c.png"; } }

        public override string TextForeground { get { return "#785383"; } }
    }
    
    public class AlwaysUpdate : UpdatePageViewModel
    {
        public override bool NeedToShow()
        {
            return true;
        }

        public override void StartUpdateCheck()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs args) => Thread.Sleep(2000);
            // BackgroundWorker raises this on the context that started it, so completion is
            // reported there.
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) => OnCheckForUpdateComplete(System.EventArgs.Empty);
            worker.RunWorkerAsync();
        }

        public override void Show()
        {

        }

        public override void UnShow()
        {
        }
    }
}
