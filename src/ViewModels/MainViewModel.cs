/*
 * Turns a typed URL into a download: a ParsingViewModel goes to the top of Tasks, and its answer
 * leads through the adult password check to one-click automation, the quality or playlist dialog,
 * or the login flow; the choice then replaces the parsing item with a task that is started and
 * queued. Finished tasks go to the history and to popups, and at exit unfinished and
 * never-restored tasks are written to tasks.dat. Cover loading and login checks run on worker
 * threads and come back through Post to the context taken in the constructor. Mediator messages
 * link it to the login window and panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Mediator;
using Common.Model.SocialPlatform;
using Common.Tools;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.CustomControls;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The main window's model: owns the task list, adds URLs, joins the parsed answer to the
    /// dialogs (or to one-click), reports finished tasks, and saves unfinished ones at exit.
    /// Everything that names WPF types sits in the small methods of the last region.
    /// </summary>
    public class MainViewModel : ViewModelBase, ISubscriber, IPersistentInfoCollection
    {
        /// <summary>
        /// Taken from the thread that builds the view model; when it is null, Post runs actions on
        /// the calling thread.
        /// </summary>
        private readonly SynchronizationContext _context;
        private readonly string _persistentListFilename = Path.Combine(UserSettings.DefaultPersistentPath, "tasks.dat");
        // Saved tasks not restored yet: saved again at exit, so their temp files survive.
        private readonly Dictionary<PersistentDownloadInfoViewModel, IPersistentTask> _notRestored =
            new Dictionary<PersistentDownloadInfoViewModel, IPersistentTask>();
        private readonly CollapsePanelViewModel _collapsePanelViewModel;
        private HistoryViewModel _history;
        private string _newUrl;
        private bool _isAlreadyInExitState;
        /// <summary>
        /// The parsing item waiting for the login window; a later AskLogin replaces it and a
        /// successful login clears it.
        /// </summary>
        private ParsingViewModel _loginParsing;
        /// <summary>
        /// Numbers the login checks: SendLogin and CancelLoginTask both raise it, so only the
        /// answer of the newest check, with no cancel after it, is used.
        /// </summary>
        private int _loginCheck;
        private DelegateCommand _addCommand;
        private DelegateCommand<object> _exitCommand;
        private DelegateCommand _optionsCommand;

        public MainViewModel()
        {
            _context = SynchronizationContext.Current;
            Tasks = new ObservableCollection<object>();
            PersistentDownloads = new ObservableCollection<PersistentDownloadInfoViewModel>();
            LoadPersistentDownloads();

            _collapsePanelViewModel = new CollapsePanelViewModel();
            Automation = new AutomationViewModel(UserSettings.Instance.IsAutomationEnabled);
            Credentials = new CredentialsViewModel();
            UpdatePage = new UpdatePageViewModel();
            // The handler is attached before the check starts, so a check that ends quickly is not
            // missed.
            UpdatePage.CheckForUpdateComplete += (sender, e) =>
            {
                if (UpdatePage.NeedToShow()) UpdatePage.Show();
            };
            UpdatePage.StartUpdateCheck();

            Mediator<ViewModelMessage>.Instance.Register(SendLogin, ViewModelMessage.SendLogin);
            // Cancelling only bumps the counter; a login check still running then finds its number
            // stale and drops its answer.
            Mediator<ViewModelMessage>.Instance.Register(obj => _loginCheck++, ViewModelMessage.CancelLoginTask);
        }

        #region Properties

        /// <summary>
        /// ParsingViewModels while their URL is asked, then the ITaskViewModels that replace them.
        /// </summary>
        public ObservableCollection<object> Tasks { get; private set; }

        public ObservableCollection<PersistentDownloadInfoViewModel> PersistentDownloads { get; private set; }

        public string NewUrl
        {
            get { return _newUrl; }
            set
            {
                // Raises PropertyChanged only on a real change, while the exit flag below raises
                // it on every set.
                if (_newUrl == value) return;
                _newUrl = value;
                OnPropertyChanged("NewUrl");
            }
        }

        public bool IsAlreadyInExitState
        {
            get { return _isAlreadyInExitState; }
            set
            {
                _isAlreadyInExitState = value;
                OnPropertyChanged("IsAlreadyInExitState");
            }
        }

        public AutomationViewModel Automation { get; private set; }

        /// <summary>
        /// The HistoryViewModel (an internal class, so typed object here). Made when the view
        /// first reads it: it keeps the dispatcher of the thread that makes it, the UI thread.
        /// </summary>
        public object History
        {
            get { return _history ?? (_history = new HistoryViewModel()); }
        }

        public CredentialsViewModel Credentials { get; private set; }

        public UpdatePageViewModel UpdatePage { get; private set; }

        public ICommand AddCommand
        {
            // Each command is made on first read and reused after.
            get { return _addCommand ?? (_addCommand = new DelegateCommand(AddExecute)); }
        }

        public ICommand ExitCommand
        {
            get { return _exitCommand ?? (_exitCommand = new DelegateCommand<object>(ExitExecute)); }
        }

        public ICommand OptionsCommand
        {
            get { return _optionsCommand ?? (_optionsCommand = new DelegateCommand(ShowOptions)); }
        }

        #endregion

        /// <summary>
        /// Hands the panels their view models; called once MainView listens for them.
        /// </summary>
        public void Announce()
        {
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.LimitationsViewModelIsReady, _collapsePanelViewModel);
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.AutomationViewModelSubmitting, Automation);
        }

        #region Persistent downloads

        /// <summary>
        /// The saved list must be loaded before the temp folder is cleaned, so the files it lists
        /// are kept.
        /// </summary>
        private void LoadPersistentDownloads()
        {
            var manager = new PersistentManager(_persistentListFilename);
            manager.LoadState();
            TempFolderManager.DeleteAllTempFiles(manager);
            foreach (IPersistentTask persistentTask in manager.Tasks)
            {
                // A saved task that gives no view model is left out of both the list and the exit
                // save.
                PersistentDownloadInfoViewModel info = persistentTask.Restore(this);
                if (info == null) continue;
                // Keyed by the view model, so Remove can drop the saved task once its entry leaves
                // the list.
                _notRestored[info] = persistentTask;
                Add(info);
            }
        }

        public void Add(PersistentDownloadInfoViewModel infoViewModel)
        {
            PersistentDownloads.Add(infoViewModel);
        }

        public void Remove(PersistentDownloadInfoViewModel infoViewModel)
        {
            PersistentDownloads.Remove(infoViewModel);
            // Once gone from here the saved task is no longer written at exit.
            _notRestored.Remove(infoViewModel);
        }

        public void Insert(int position, PersistentDownloadInfoViewModel infoViewModel)
        {
            // Unlike Remove, this leaves _notRestored untouched.
            PersistentDownloads.Insert(position, infoViewModel);
        }

        #endregion

        #region Adding a URL

        private void AddExecute()
        {
            // Leading and trailing spaces are cut; a null or blank box does nothing and keeps its
            // text.
            string url = (NewUrl ?? string.Empty).Trim();
            if (url.Length == 0) return;
            NewUrl = string.Empty;
            var parsing = new ParsingViewModel(url);
            // Newest URLs go to the top, and the subscriber is set before Start so it is in place
            // before the parse can report.
            Tasks.Insert(0, parsing);
            parsing.Subscribe(this);
            parsing.Start();
        }

        public void SubscribeToParsingViewModel(ParsingViewModel parsingViewModel)
        {
            parsingViewModel.ParsingCompleted += ParsingCompleted;
            parsingViewModel.RemoveCommand = new DelegateCommand(() =>
            {
                // The parse is stopped before the item leaves the list.
                parsingViewModel.Stop();
                Tasks.Remove(parsingViewModel);
            });
        }

        private void ParsingCompleted(object sender, EventArgs e)
        {
            var parsing = (ParsingViewModel)sender;
            ParseResult result = parsing.Result;
            switch (result.Status)
            {
                case ParseStatus.Success:
                    // Any Info that is not a SingleVideoInfo is taken as a PlaylistInfo.
                    var video = result.Info as SingleVideoInfo;
                    if (video != null)
                        VideoParsed(parsing, video);
                    else
                        ShowPlaylistSelect(parsing, (PlaylistInfo)result.Info);
                    break;
                case ParseStatus.LoginRequired:
                // Both a missing and a rejected login go through AskLogin, which tries the next
                // saved account before asking the user.
                case ParseStatus.LoginFailed:
                    AskLogin(parsing);
                    break;
            }
            // Other errors stay shown in the parsing item.
        }

        private void VideoParsed(ParsingViewModel parsing, SingleVideoInfo info)
        {
            // The password is asked only for an adult video when a master password is set; a
            // refusal drops the parsing item and nothing is downloaded.
            if (info.m_isAdult && !string.IsNullOrEmpty(UserSettings.Instance.MasterPassword) && !AskAdultPassword())
            {
                Tasks.Remove(parsing);
                return;
            }
            // Each quality of the video becomes one Link carrying the video's duration.
            List<Link> links = info.m_qualities.Select(quality => new Link(quality, info.m_duration)).ToList();
            // With one-click on, the saved settings take the place of the dialog and the task
            // starts at once.
            if (Automation.IsAutomationEnabled)
            {
                StartTask(parsing, CreateAutomationResult(info, links));
            }
            else
            {
                ShowQualitySelect(parsing, info, links);
            }
        }

        /// <summary>
        /// One-click: the saved action, the link of the saved quality and the saved folder.
        /// </summary>
        private VideoSelectionResult CreateAutomationResult(SingleVideoInfo info, List<Link> links)
        {
            AutomationParameters parameters = Automation.AutoParameters;
            return VideoSelectionResult.WithoutDialog(info, parameters.Quality.PickLink(links), parameters.OutputFolder,
                                                      parameters.Action, parameters.Conversion);
        }

        /// <summary>
        /// The task takes the parsing item's place in the list (the top when it is gone).
        /// </summary>
        private void StartTask(ParsingViewModel parsing, VideoSelectionResult result)
        {
            // The realtime-extract setting is read now, when the task is made.
            var task = new TaskViewModel(TaskParametersFactory.FromVideoSelectionResult(result,
                new TaskInfo(result, ApplicationSettings.Instance.UseRealtimeExtractIfAvailable)), null);
            ReplaceParsingItem(parsing, task);
            // The cover is fetched after the task is in the list, on its own thread.
            LoadCover(task, result.AbstractVideoInfo.m_thumbnailUrl);
        }

        private void StartPlaylist(ParsingViewModel parsing, PlaylistSelectionResult result)
        {
            ReplaceParsingItem(parsing, new PlaylistViewModel(result));
        }

        private void ReplaceParsingItem(ParsingViewModel parsing, ITaskViewModel task)
        {
            int index = Tasks.IndexOf(parsing);
            // Replacing in place keeps the item's spot in the list; when the parsing item has
            // already left the list, the task goes to the top instead.
            if (index >= 0)
                Tasks[index] = task;
            else
                Tasks.Insert(0, task);
            // The subscriber is set before the task is started and queued, so it is in place
            // before the task can end.
            task.Subscribe(this);
            task.StartAndQueue();
        }

        private void LoadCover(ElementViewModel task, string thumbnailUrl)
        {
            if (string.IsNullOrEmpty(thumbnailUrl)) return;
            // A background thread keeps the UI free during the download and does not hold the
            // process open at exit; a null bitmap leaves the current cover as it is.
            new Thread(() =>
            {
                Bitmap cover = new ThumbnailTools().LoadImage(thumbnailUrl, null, false, null);
                // Cover is set on the UI thread through Post.
                if (cover != null) Post(() => task.Cover = cover);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The quality dialog's answer: a VideoSelectionResult starts the task, null (cancelled)
        /// drops the parsing item.
        /// </summary>
        private void QualitySelected(ParsingViewModel parsing, object result)
        {
            var selection = result as VideoSelectionResult;
            if (selection == null)
            {
                Tasks.Remove(parsing);
                return;
            }
            StartTask(parsing, selection);
            // Sent only after a dialog choice, not for one-click tasks.
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.AutomationFoldersUpdateRequested, null);
        }

        private void PlaylistSelected(ParsingViewModel parsing, object result)
        {
            var selection = result as PlaylistSelectionResult;
            // Null means the dialog was cancelled or closed, and the parsing item goes.
            if (selection == null)
                Tasks.Remove(parsing);
            else
                StartPlaylist(parsing, selection);
        }

        #endregion

        #region Login

        /// <summary>
        /// The saved accounts of the site are tried one after another without asking; once they
        /// are used up (or the last account came from the login window) the login window opens.
        /// </summary>
        private void AskLogin(ParsingViewModel parsing)
        {
            // Example with two saved accounts A and B for the site: a first failure without an
            // account gives next 0 and tries A; failing with A gives next 1 and tries B; failing
            // with B gives next 2, equal to the count, and the login window opens. An account from
            // the login window is not in the list, so IndexOf gives -1, next is 0, and the check
            // on next > 0 sends it to the window rather than to A again.
            SiteID site = VideoSite.DetectSite(parsing.Url);
            List<Account> accounts = UserSettings.Instance.Accounts.Where(account => account.Site == site).ToList();
            int next = parsing.Account == null ? 0 : accounts.IndexOf(parsing.Account) + 1;
            if ((parsing.Account == null || next > 0) && next < accounts.Count)
            {
                parsing.Start(accounts[next]);
                return;
            }
            // The login window's answer arrives later as a SendLogin message for this parse.
            _loginParsing = parsing;
            ShowLogin(site);
        }

        /// <summary>
        /// Checks the account from the login window against the site on a worker thread and
        /// answers with ViewModelMessage.Login; on success the parse is run again with it. An
        /// answer that comes after CancelLoginTask is dropped.
        /// </summary>
        private void SendLogin(object payload)
        {
            var account = (Account)payload;
            ParsingViewModel parsing = _loginParsing;
            // A login sent with no parse waiting is ignored.
            if (parsing == null) return;
            // The number is taken on the UI thread before the worker starts; the answer compares
            // it with the counter once back on that thread.
            int check = ++_loginCheck;
            new Thread(() =>
            {
                // The URL is parsed with the account just to check it; on success it is parsed
                // again below through the parsing item.
                ParseResult result = VideoSite.Parse(parsing.Url, account.Login, account.Password);
                Post(() =>
                {
                    if (check != _loginCheck) return;
                    // Success stays Success, a ConnectionError becomes AppServerOff, and every
                    // other status, login ones included, is a Failure.
                    LoginResult answer = result.Status == ParseStatus.Success ? LoginResult.Success
                        : result.Status == ParseStatus.ConnectionError ? LoginResult.AppServerOff
                        : LoginResult.Failure;
                    Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.Login, answer);
                    if (answer == LoginResult.Success)
                    {
                        // Cleared first, so a second login sent for this parse is ignored.
                        _loginParsing = null;
                        parsing.Start(account);
                    }
                });
            }) { IsBackground = true }.Start();
        }

        #endregion

        #region Finished tasks

        public void SubscribeToTaskViewModels(ITaskViewModel viewModel)
        {
            viewModel.Completed += TaskCompleted;
            // The remove command closes over this view model, so each task removes itself.
            viewModel.RemoveCommand = new DelegateCommand(() => RemoveTask(viewModel));
        }

        /// <summary>
        /// An unfinished task is stopped (its temp files go) before it leaves the list.
        /// </summary>
        private void RemoveTask(ITaskViewModel task)
        {
            // Leaving DownloadManager frees the task's slot for the next waiting one.
            if (!task.IsFinished) task.Stop();
            DownloadManager.Instance.Remove(task);
            Tasks.Remove(task);
        }

        private void TaskCompleted(object sender, CompletedEventArgs e)
        {
            var task = (ElementViewModel)sender;
            var playlist = task as PlaylistViewModel;
            // A playlist's videos go to the history one by one, with the playlist's address.
            if (playlist != null)
            {
                // Only finished subtasks are recorded, whether or not the playlist as a whole
                // succeeded; a single video is recorded only on success.
                foreach (TaskViewModel video in playlist.Subtasks.Where(video => video.IsFinished))
                    AppendToHistory(video, video.OutputPath, playlist.URL);
            }
            else if (e.IsSuccess)
            {
                AppendToHistory(task, e.OutputPath, null);
            }
            // The history is written even when popups are off.
            if (!UserSettings.Instance.ShowPopups) return;

            // A playlist's output is its folder, a video's is its file.
            string folder = string.IsNullOrEmpty(e.OutputPath) || Directory.Exists(e.OutputPath) ? e.OutputPath : Path.GetDirectoryName(e.OutputPath);
            // Last means no other task is working or queued; then a second, summary popup follows
            // this one.
            bool isLast = !Tasks.OfType<ITaskViewModel>().Any(other => other != task && (other.IsWorking || other.State == State.Queued));
            PopupMessageType type = PopupMessageType.TaskCompleted;
            if (!e.IsSuccess)
            {
                // Conversion and audio-extraction failures get the conversion popup, any other
                // error the download one.
                Enum category = e.Error.GetMessageCategory();
                type = category.Equals(TaskErrorDescription.ConversionFailed) || category.Equals(TaskErrorDescription.CannotExtractAudio)
                    ? PopupMessageType.ConversionError
                    : PopupMessageType.DownloadError;
            }
            PopupMessageQueueService.AddMessage(task.Title, type, folder, isLast);
            if (isLast)
            {
                PopupMessageQueueService.AddMessage(DravotoVideoDownloader.PopupTextAllCompleted, PopupMessageType.AllCompleted, null, true);
            }
        }

        private static void AppendToHistory(ElementViewModel task, string outputPath, string playlistUrl)
        {
            // Size is 0 when no file exists at the output path, and ThumbnailPath is null without
            // a cover.
            Model.History.History.Instance.Append(new HistoryItem
            {
                Title = task.Title,
                Url = task.URL,
                AnotherUrl = playlistUrl,
                OutputPath = outputPath,
                ThumbnailPath = SaveThumbnail(task.Cover),
                Time = DateTime.Now,
                SiteId = task.SiteID,
                Duration = task.Duration,
                Size = File.Exists(outputPath) ? new FileInfo(outputPath).Length : 0,
                IsAdult = task.IsAdult
            });
        }

        private static string SaveThumbnail(Bitmap cover)
        {
            if (cover == null) return null;
            // Covers are saved under a Thumbnails folder, made if missing; the N Guid format gives
            // 32 hex digits without dashes, so each file gets a new name.
            string folder = Path.Combine(UserSettings.DefaultFVDPath, "Thumbnails");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".png");
            cover.Save(path, ImageFormat.Png);
            return path;
        }

        #endregion

        #region Exit

        /// <summary>
        /// Saves every unfinished task (and the saved ones not restored) so the next start offers
        /// them again, pausing the running ones so their temp files stay.
        /// </summary>
        private void ExitExecute(object parameter)
        {
            IsAlreadyInExitState = true;
            // A copy, since the list is read several times below.
            List<ITaskViewModel> tasks = Tasks.OfType<ITaskViewModel>().ToList();
            // Waiting items leave the queue first, so pausing a running one starts nothing.
            foreach (ITaskViewModel task in tasks.Where(task => !task.IsWorking))
                DownloadManager.Instance.Remove(task);
            foreach (ITaskViewModel task in tasks.Where(task => task.IsWorking))
                task.Pause();

            var manager = new PersistentManager(_persistentListFilename);
            int position = 0;
            // Completed and stopped tasks are not saved. Position counts only saved tasks, in list
            // order from the top: if the second of three tasks returns null, the other two get 0
            // and 1.
            foreach (ITaskViewModel task in tasks.Where(task => task.State != State.Completed && task.State != State.Stopped))
            {
                // A playlist that has not begun a video has nothing to save.
                IPersistentTask persistentTask = task.CreatePersistentTask(position);
                if (persistentTask == null) continue;
                manager.AddTask(persistentTask);
                position++;
            }
            // Saved tasks never restored are written after the current ones.
            foreach (IPersistentTask persistentTask in _notRestored.Values)
                manager.AddTask(persistentTask);
            manager.SaveState();

            UserSettings.Instance.SaveToRegistry();
            PopupMessageQueueService.QuickCloseAll();
            Shutdown();
        }

        #endregion

        private void Post(Action action)
        {
            // Post is asynchronous: the action runs later on the UI thread, not before this call
            // returns.
            if (_context != null) _context.Post(_ => action(), null);
            else action();
        }

        #region Windows (WPF)

        private bool AskAdultPassword()
        {
            var view = new Views.LockAdultSitesView(new LockAdultSitesViewModel(LockViewModelState.AdultDetected))
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            // Modal; only a dialog result of true counts, so closing the window refuses the video.
            return view.ShowDialog() == true;
        }

        private void ShowQualitySelect(ParsingViewModel parsing, SingleVideoInfo info, List<Link> links)
        {
            var viewModel = new QualitySelectViewModel(info, links, info.m_duration, "Add");
            var view = new Views.QualitySelectView { DataContext = viewModel };
            // The view model's closing step runs however the window is closed.
            view.Closing += (sender, e) => viewModel.BeforeViewClosedCommand.Execute(null);
            viewModel.RequestClose = new DelegateCommand<object>(result =>
            {
                // Null comes from a window that is closing already.
                if (result != null) view.AnimatedClose();
                // A null result still reaches QualitySelected, which drops the parsing item.
                QualitySelected(parsing, result);
            });
            // Not modal, so several dialogs and the main window stay usable together.
            view.Show();
        }

        private void ShowPlaylistSelect(ParsingViewModel parsing, PlaylistInfo info)
        {
            var viewModel = new PlaylistSelectViewModel(info, new PlaylistXmlReader());
            var view = new Views.PlaylistSelectView { DataContext = viewModel };
            view.Closing += (sender, e) => viewModel.BeforeViewClosedCommand.Execute(null);
            viewModel.RequestClose = new DelegateCommand<object>(result =>
            {
                // As in the quality dialog, a null result means the window is already closing.
                if (result != null) view.AnimatedClose();
                PlaylistSelected(parsing, result);
            });
            view.Show();
        }

        private void ShowLogin(SiteID site)
        {
            // Not modal; the answer comes back as a SendLogin message.
            new Views.LoginView { DataContext = new LoginViewModel(site) }.Show();
        }

        private void ShowOptions()
        {
            // Lists the accounts stored since the last opening, such as a login that the login
            // window remembered.
            Credentials.LoadAccounts();
            // Modal, owned by the main window.
            new Views.OptionsView(Credentials) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
        }

        private static void Shutdown()
        {
            System.Windows.Application.Current.Shutdown();
        }

        #endregion
    }
}
