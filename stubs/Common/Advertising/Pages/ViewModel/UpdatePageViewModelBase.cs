// Replaces the maker's Common library (Common.Advertising.Pages.ViewModel.UpdatePageViewModelBase):
// the page that offers a new version. It runs the derived class's update check on a worker,
// keeps the answer in Status and reports the end through CheckForUpdateComplete.
using System;
using System.ComponentModel;
using System.Globalization;
using Common.ViewModels;
using FmUpdater;

namespace Common.Advertising.Pages.ViewModel
{
    public abstract class UpdatePageViewModelBase : ViewModelBase
    {
        private bool _isShown;

        public event EventHandler CheckForUpdateComplete;

        public abstract string NewVersionIsAvailable { get; }

        public abstract string ImageSource { get; }

        public abstract string TextForeground { get; }

        /// <summary>
        /// The answer of the last finished check; null before one has finished.
        /// </summary>
        public UpdateStatus Status { get; private set; }

        public bool IsShown
        {
            get { return _isShown; }
            set
            {
                if (_isShown == value) return;
                _isShown = value;
                OnPropertyChanged("IsShown");
            }
        }

        protected abstract UpdateStatus GetUpdateStatus(CultureInfo culture);

        public virtual bool NeedToShow()
        {
            return Status != null && Status.IsUpdateAvailable;
        }

        /// <summary>
        /// Checks with the UI language of the calling thread; the end is reported on that thread
        /// when it has a synchronization context.
        /// </summary>
        public virtual void StartUpdateCheck()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, args) => args.Result = GetUpdateStatus(culture);
            worker.RunWorkerCompleted += (sender, args) =>
            {
                Status = args.Error == null ? (UpdateStatus)args.Result : new UpdateStatus();
                OnCheckForUpdateComplete(EventArgs.Empty);
            };
            worker.RunWorkerAsync();
        }

        public virtual void Show()
        {
            IsShown = true;
        }

        public virtual void UnShow()
        {
            IsShown = false;
        }

        protected void OnCheckForUpdateComplete(EventArgs e)
        {
            var handler = CheckForUpdateComplete;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
