using System;
using System.Windows.Input;
using System.Windows.Media;
using Common.Commands;
using Common.ViewModels;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// An unfinished download saved at the last exit, listed in the main window's drop-out until
    /// the user restores or removes it.
    /// </summary>
    public class PersistentDownloadInfoViewModel : ViewModelBase
    {
        private readonly MainViewModel _mainViewModel;
        // A Brush, kept as object so the class loads without WPF.
        private readonly object _siteIcon;
        private readonly string _title;
        private readonly string _url;
        private readonly Func<ITaskViewModel> _createTaskViewModel;
        private readonly int _queuePosition;
        private DelegateCommand _restoreCommand;
        private DelegateCommand _removeCommand;

        public PersistentDownloadInfoViewModel(MainViewModel mainViewModel, Brush siteIcon, string title, string url,
            Func<ITaskViewModel> createTaskViewModel, int queuePosition)
        {
            _mainViewModel = mainViewModel;
            _siteIcon = siteIcon;
            _title = title;
            _url = url;
            _createTaskViewModel = createTaskViewModel;
            _queuePosition = queuePosition;
        }

        public Brush SiteIcon
        {
            get { return (Brush)_siteIcon; }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Url
        {
            get { return _url; }
        }

        public ICommand RestoreCommand
        {
            get { return _restoreCommand ?? (_restoreCommand = new DelegateCommand(RestoreExecute)); }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new DelegateCommand(RemoveExecute)); }
        }

        /// <summary>
        /// The task goes back to its saved place in the list, or to the end when the list is
        /// shorter now, and continues from the stage it had reached.
        /// </summary>
        private void RestoreExecute()
        {
            ITaskViewModel task = _createTaskViewModel();
            _mainViewModel.Tasks.Insert(Math.Min(_queuePosition, _mainViewModel.Tasks.Count), task);
            task.Subscribe(_mainViewModel);
            task.StartAndQueue();
            _mainViewModel.Remove(this);
        }

        /// <summary>
        /// Only the entry goes; its temp files are not saved again at exit, so the next start
        /// deletes them.
        /// </summary>
        private void RemoveExecute()
        {
            _mainViewModel.Remove(this);
        }
    }
}
