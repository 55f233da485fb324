using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using Dravoto.CustomControls;
using VideoDownloader.Enums;
using VideoDownloader.Model;

namespace VideoDownloader.ViewModels
{
    public delegate void PopupMessageEventHandler(object sender);

    /// <summary>
    /// One pop-up message: shown on request, closed by the user or when its closing time has
    /// passed. The view is driven through the three request events.
    /// </summary>
    public class PopupMessageViewModel : ViewModelBase
    {
        private readonly PopupMessageType _type;
        private readonly string _title;
        private readonly TimeSpan _closingTime;
        private readonly string _taskFolder;
        private readonly DateTime _creationTime;
        // AnimationType lives in a WPF assembly, so the value is kept as its number.
        private int _hideAnimationType;
        private readonly object _closeLock = new object();
        private bool _isClosed;
        private Timer _closingTimer;
        private DelegateCommand _openFolderCommand;
        private DelegateCommand _closeCommand;

        public PopupMessageViewModel(PopupMessageType type, string title, TimeSpan closingTime, string taskFolder)
        {
            _type = type;
            _title = title;
            _closingTime = closingTime;
            _taskFolder = taskFolder;
            _creationTime = DateTime.Now;
        }

        public event PopupMessageEventHandler CloseRequest;

        public event PopupMessageEventHandler QuickCloseRequest;

        public event PopupMessageEventHandler ShowRequest;

        public string Header
        {
            get { return _type.GetDescription(); }
        }

        public string Title
        {
            get { return _title; }
        }

        public AnimationType HideAnimationType
        {
            get { return (AnimationType)_hideAnimationType; }
            set { _hideAnimationType = (int)value; }
        }

        public bool IsClosed
        {
            get { return _isClosed; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
        }

        public ICommand OpenFolderCommand
        {
            get { return _openFolderCommand ?? (_openFolderCommand = new DelegateCommand(OpenFolderExecute)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(CloseExecute)); }
        }

        /// <summary>
        /// Shows the message and closes it by itself once the closing time has passed.
        /// </summary>
        public void Show()
        {
            Raise(ShowRequest);
            _closingTimer = new Timer(state => CloseExecute(), null, _closingTime, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// A message already closed (by the user or by its timer) is not closed again.
        /// </summary>
        public void CloseExecute()
        {
            if (!MarkClosed()) return;
            Raise(CloseRequest);
        }

        public void QuickClose()
        {
            if (!MarkClosed()) return;
            Raise(QuickCloseRequest);
        }

        private bool MarkClosed()
        {
            lock (_closeLock)
            {
                if (_isClosed) return false;
                _isClosed = true;
            }
            if (_closingTimer != null) _closingTimer.Dispose();
            OnPropertyChanged("IsClosed");
            return true;
        }

        private void Raise(PopupMessageEventHandler handler)
        {
            if (handler != null) handler(this);
        }

        private void OpenFolderExecute()
        {
            if (Directory.Exists(_taskFolder))
            {
                Process.Start(_taskFolder);
            }
        }
    }
}
