using System;
using System.Threading;
using System.Windows.Input;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// List item shown while a URL is asked for its videos. The site is asked on a worker thread;
    /// ParsingCompleted comes back on the thread that created the item.
    /// </summary>
    public class ParsingViewModel : ViewModelBase
    {
        private readonly SynchronizationContext _context;
        private ParsingState _state;
        private string _errorMessage = string.Empty;

        public ParsingViewModel(string url)
        {
            _context = SynchronizationContext.Current;
            Url = url;
        }

        /// <summary>
        /// Raised when the answer is in (State is Completed or Error), not after Stop.
        /// </summary>
        public event EventHandler ParsingCompleted;

        public string Url { get; private set; }

        public ParsingState State
        {
            get { return _state; }
            private set
            {
                if (_state == value) return;
                _state = value;
                OnPropertyChanged("State");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                if (_errorMessage == value) return;
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public ParseResult Result { get; private set; }

        /// <summary>
        /// The account the last Start sent, null without one.
        /// </summary>
        public Account Account { get; private set; }

        /// <summary>
        /// Set by the list's owner: stops the item and takes it out of the list.
        /// </summary>
        public ICommand RemoveCommand { get; set; }

        public void Start(Account account = null)
        {
            Account = account;
            Result = null;
            ErrorMessage = string.Empty;
            State = ParsingState.Opening;
            new Thread(() =>
            {
                Post(() =>
                {
                    if (State == ParsingState.Opening) State = ParsingState.Detecting;
                });
                ParseResult result = account == null
                    ? VideoSite.Parse(Url)
                    : VideoSite.Parse(Url, account.Login, account.Password);
                Post(() => Complete(result));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A result that comes after this is ignored.
        /// </summary>
        public void Stop()
        {
            State = ParsingState.Stopped;
        }

        public void Subscribe(ISubscriber subscriber)
        {
            subscriber.SubscribeToParsingViewModel(this);
        }

        private void Complete(ParseResult result)
        {
            if (State == ParsingState.Stopped) return;
            Result = result;
            ErrorMessage = GetErrorMessage(result.Status);
            State = result.Status == ParseStatus.Success ? ParsingState.Completed : ParsingState.Error;
            EventHandler handler = ParsingCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private static string GetErrorMessage(ParseStatus status)
        {
            switch (status)
            {
                case ParseStatus.Success: return string.Empty;
                case ParseStatus.LoginRequired:
                case ParseStatus.LoginFailed: return DravotoVideoDownloader.TaskErrorDetectProblemPrivateVideo;
                case ParseStatus.NotFound: return DravotoVideoDownloader.TaskErrorVideoNotFound;
                case ParseStatus.ConnectionError: return DravotoVideoDownloader.TaskErrorConnectionProblem;
                default: return DravotoVideoDownloader.MsgTitleSiteNotSupported;
            }
        }

        private void Post(Action action)
        {
            if (_context != null) _context.Post(_ => action(), null);
            else action();
        }
    }
}
