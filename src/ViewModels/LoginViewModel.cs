/*
 * Backs a login dialog for one video site. The view pushes the password in through
 * UpdatePasswordCommand. DownloadCommand checks that login and password are not blank, then
 * broadcasts an Account on the mediator as SendLogin and marks the dialog busy. The outcome comes
 * back as a LoginResult in a Login message, which LoginCompleted turns into error flags or, on
 * success, an optional save to user settings and a window close. _isCancelled links CancelCommand
 * and LoginCompleted, so a result that arrives after a cancel is dropped.
 */
#region

using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Mediator;
using Common.Model.SocialPlatform;
using Common.Tools;
using Common.ViewModels;
using FMDownloaderSDK;
using Dravoto.CustomControls;
using NLog;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Properties;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using VideoDownloader.Views;
using SiteID = FMDownloaderSDK.SiteID;

#endregion

namespace VideoDownloader.ViewModels {
    /// <summary>
    /// Caps-lock visibility is driven by a CapsLock mediator message rather than by the view
    /// itself.
    /// </summary>
    public class LoginViewModel : ViewModelBase {
        #region Fields

        /// <summary>
        /// Caps-lock warning text, exposed read-only through CapsIsOn via _capsIsOn.
        /// </summary>
        private static readonly string CapsIsOnString = DravotoCommon.CapsLockIsTurnOn;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once in the constructor; chooses the window title, the image, the statistics task
        /// name and the site stamped on every Account built here.
        /// </summary>
        private SiteID _site;
        private readonly string _facebookAccountTitle = DravotoCommon.WndTitleLoginFacebook;
        private readonly string _youtubeAccountTitle = DravotoCommon.WndTitleLoginYoutube;
        private readonly string _nicovideoAccountTitle = DravotoCommon.WndTitleLoginNicovideo;
        private readonly string _vkontakteAccountTitle = DravotoCommon.WndTitleLoginVkontakte;
        private readonly string _yandexAccountTitle = DravotoCommon.WndTitleLoginYandex;
        private readonly string _mailruAccountTitle = DravotoCommon.WndTitleLoginMailRu;

        private string _login;
        private string _passwordString;
        private bool _capsLockVisibility;
        private bool _errorLoginVisibility;
        private DelegateCommand _downloadCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand<object> _updatePasswordCommand;
        private DelegateCommand _exitCommand;
        private bool _showPassword;
        private bool _appServerErrorVisibility;
        private bool _isLoggingIn;
        private bool _isLoginSuccessful;
        private bool _isCancelled;
        private bool _accountNotForThisVideo;
        /// <summary>
        /// Returned by StatisticLog.LogTaskStart in LogLoginStart; LoginCompleted ends it only for
        /// Success and AccountNotMatch.
        /// </summary>
        private Guid _loginGuid;
        private string _capsIsOn = CapsIsOnString;
        /// <summary>
        /// Starts true, so a successful login is saved unless the user clears the option.
        /// </summary>
        private bool _rememberLoginPassword = true;

        #endregion

        #region Constructors

        /// <summary>
        /// The CapsLock handler casts its payload straight to bool, so senders of that message must
        /// pass a boolean.
        /// </summary>
        public LoginViewModel(SiteID siteID) {
            _site = siteID;
            _isCancelled = false;
            _isLoginSuccessful = false;
            Mediator<ViewModelMessage>.Instance.Register(LoginCompleted, ViewModelMessage.Login);
            Mediator<ViewModelMessage>.Instance.Register(status => CapsLockVisibility = (bool)status, ViewModelMessage.CapsLock);
        }

        #endregion

        #region View-bound property

        /// <summary>
        /// Equal values are ignored, so no PropertyChanged is raised for them.
        /// </summary>
        public string Login {
            get {
                return _login;
            }
            set {
                if (_login == value)
                    return;
                _login = value;
                OnPropertyChanged("Login");
            }
        }

        /// <summary>
        /// Filled from the PasswordBox by UpdatePasswordExecute rather than by a binding.
        /// </summary>
        public string PasswordString {
            get {
                return _passwordString;
            }
            set {
                if (_passwordString == value)
                    return;
                _passwordString = value;
                OnPropertyChanged("PasswordString");
            }
        }

        /// <summary>
        /// Not change-notified; it needs no notification because _site never changes after
        /// construction. A site without a case gets an empty title.
        /// </summary>
        public string WindowTitle {
            get {
                switch (_site) {
                    case SiteID.YouTube:
                        return _youtubeAccountTitle;
                    case SiteID.Facebook:
                        return _facebookAccountTitle;
                    case SiteID.Nicovideo:
                        return _nicovideoAccountTitle;
                    case SiteID.Vkontakte:
                        return _vkontakteAccountTitle;
                    case SiteID.Yandex:
                        return _yandexAccountTitle;
                    case SiteID.Mail_RU:
                        return _mailruAccountTitle;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Images come from two resource sets; a site without a case gets a fresh blank 32x32
        /// bitmap on every read.
        /// </summary>
        public Bitmap SiteImage {
            get {
                switch (_site) {
                    case SiteID.YouTube:
                        return Resources.youtubeBig;
                    case SiteID.Facebook:
                        return Resources.facebookBig;
                    case SiteID.Nicovideo:
                        return Resources.NicovideoBig;
                    case SiteID.Vkontakte:
                        return Common.Properties.Resources.vkontakteBig;
                    case SiteID.Mail_RU:
                        return Common.Properties.Resources.mailBig;
                    case SiteID.Yandex:
                        return Common.Properties.Resources.yandexBig;
                    default:
                        return new Bitmap(32, 32);
                }
            }
        }

        public string CapsIsOn {
            get {
                return _capsIsOn;
            }
        }

        public bool ShowPassword {
            get {
                return _showPassword;
            }
            set {
                if (_showPassword == value)
                    return;
                _showPassword = value;
                OnPropertyChanged("ShowPassword");
            }
        }

        /// <summary>
        /// Unlike most setters here, this one raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public bool CapsLockVisibility {
            get {
                return _capsLockVisibility;
            }
            set {
                _capsLockVisibility = value;
                OnPropertyChanged("CapsLockVisibility");
            }
        }

        public bool ErrorLoginVisibility {
            get {
                return _errorLoginVisibility;
            }
            set {
                if (_errorLoginVisibility == value)
                    return;
                _errorLoginVisibility = value;
                OnPropertyChanged("ErrorLoginVisibility");
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, equal or not; true picks the message that the
        /// account does not fit this video.
        /// </summary>
        public bool AccountNotForThisVideo {
            get {
                return _accountNotForThisVideo;
            }
            set {
                _accountNotForThisVideo = value;
                OnPropertyChanged("AccountNotForThisVideo");
            }
        }

        public bool IsLoggingIn {
            get {
                return _isLoggingIn;
            }
            set {
                if (_isLoggingIn == value)
                    return;
                _isLoggingIn = value;
                OnPropertyChanged("IsLoggingIn");
            }
        }

        public bool AppServerErrorVisibility {
            get {
                return _appServerErrorVisibility;
            }
            set {
                if (_appServerErrorVisibility == value)
                    return;
                _appServerErrorVisibility = value;
                OnPropertyChanged("AppServerErrorVisibility");
            }
        }

        public bool RememberLoginPassword {
            get {
                return _rememberLoginPassword;
            }
            set {
                if (_rememberLoginPassword == value)
                    return;
                _rememberLoginPassword = value;
                OnPropertyChanged("RememberLoginPassword");
            }
        }

        #endregion

        #region Commands

        public ICommand RequestClose { get; set; }

        /// <summary>
        /// Each command is built on first read and then reused.
        /// </summary>
        public ICommand DownloadCommand {
            get {
                if (_downloadCommand == null)
                    _downloadCommand = new DelegateCommand(DownloadExecute);
                return _downloadCommand;
            }
        }

        public ICommand CancelCommand {
            get {
                if (_cancelCommand == null) {
                    _cancelCommand = new DelegateCommand(CancelExecute);
                }
                return _cancelCommand;
            }
        }
        /// <summary>
        /// Clears the busy flag and sets _isCancelled before broadcasting CancelLoginTask with a
        /// null payload, so a LoginResult that still arrives is ignored by LoginCompleted.
        /// </summary>
        private void CancelExecute() {
            IsLoggingIn = false;
            _isCancelled = true;
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CancelLoginTask, null);
        }

        public ICommand UpdatePasswordCommand {
            get {
                if (_updatePasswordCommand == null)
                    _updatePasswordCommand = new DelegateCommand<object>(UpdatePasswordExecute);
                return _updatePasswordCommand;
            }
        }

        public ICommand ExitCommand {
            get {
                if (_exitCommand == null) {
                    _exitCommand = new DelegateCommand(ExitExecute);
                }
                return _exitCommand;
            }
        }
        #endregion

        #region Commands procedures
        /// <summary>
        /// The command parameter must be the PasswordBox itself; a null parameter is ignored, and
        /// any other type fails the direct cast with InvalidCastException.
        /// </summary>
        private void UpdatePasswordExecute(object pBox) {
            PasswordBox passwordBox = (PasswordBox)pBox;
            if (passwordBox != null) {
                PasswordString = passwordBox.Password;
            }
        }

        /// <summary>
        /// If either field is null, empty or whitespace (for example Login "  "), only
        /// ErrorLoginVisibility is set and nothing is sent. Otherwise a statistics task is started
        /// first, and _isCancelled is reset so that an earlier cancel does not swallow this
        /// attempt's result.
        /// </summary>
        private void DownloadExecute() {
            if (String.IsNullOrWhiteSpace(Login) ||
                String.IsNullOrWhiteSpace(PasswordString)) {
                ErrorLoginVisibility = true;
                return;
            }
            Logger.Info("Login view: sending new login account to mainViewModel");
            LogLoginStart();

            ErrorLoginVisibility = false;
            _isCancelled = false;
            IsLoggingIn = true;
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.SendLogin, new Account(Login, PasswordString, _site));
        }

        /// <summary>
        /// Sites without a case log under an empty task name; the returned Guid is kept for
        /// LogTaskEnd.
        /// </summary>
        private void LogLoginStart() {
            string taskName = string.Empty;
            switch (_site) {
                case SiteID.YouTube:
                    taskName = "Youtube login";
                    break;
                case SiteID.Facebook:
                    taskName = "Facebook login. New";
                    break;
                case SiteID.Nicovideo:
                    taskName = "Nicovideo login";
                    break;
                case SiteID.Vkontakte:
                    taskName = "Vkontakte login";
                    break;
                case SiteID.Mail_RU:
                    taskName = "Mail_RU login";
                    break;
                case SiteID.Yandex:
                    taskName = "Yandex login";
                    break;
            }
            _loginGuid = StatisticLog.LogTaskStart(taskName);
        }

        /// <summary>
        /// IsLoggingIn is cleared before the cancel check, so the busy state ends even when a
        /// cancelled result is dropped. The payload must be a LoginResult; values outside the
        /// listed cases change nothing else.
        /// </summary>
        private void LoginCompleted(object parameter) {
            LoginResult result = (LoginResult)parameter;
            IsLoggingIn = false;
            if (_isCancelled) {
                return;
            }

            switch (result) {
                // The saved Account is rebuilt from the current Login and PasswordString, not
                // taken from the message payload.
                case LoginResult.Success:
                    StatisticLog.LogTaskEnd(_loginGuid);
                    LoginSuccessful(new Account(Login, PasswordString, _site));
                    break;
                // The statistics task is not ended here, and AccountNotForThisVideo is reset so an
                // earlier mismatch message is cleared.
                case LoginResult.Failure:
                    ErrorLoginVisibility = true;
                    AccountNotForThisVideo = false;
                    break;
                case LoginResult.AccountNotMatch:
                    StatisticLog.LogTaskEnd(_loginGuid);
                    ErrorLoginVisibility = true;
                    AccountNotForThisVideo = true;
                    break;
                // Both server outcomes set the same flag; the login error flags are left as they
                // were.
                case LoginResult.ErrorFromAppServer:
                case LoginResult.AppServerOff:
                    AppServerErrorVisibility = true;
                    break;
            }
        }

        /// <summary>
        /// An account is stored only when remembering is on and both fields are non-blank. Contains
        /// keeps a repeat login from adding it again, but settings are written to the registry
        /// either way. The dialog then closes through ExitCommand.
        /// </summary>
        private void LoginSuccessful(Account account) {
            if (RememberLoginPassword && IsAccountValid(account)) {
                if (!UserSettings.Instance.Accounts.Contains(account)) {
                    UserSettings.Instance.Accounts.Add(account);
                }
                UserSettings.Instance.SaveToRegistry();
            }
            ErrorLoginVisibility = false;
            _isLoginSuccessful = true;
            ExitCommand.Execute(null);
        }

        /// <summary>
        /// Checks that neither Login nor Password is null, empty or whitespace.
        /// </summary>
        private static bool IsAccountValid(Account account) {
            return !String.IsNullOrWhiteSpace(account.Login) && !String.IsNullOrWhiteSpace(account.Password);
        }

        /// <summary>
        /// Requires that the view registered for this view model be a NonRectWindow.
        /// Dispatcher.Invoke runs AnimatedClose synchronously on that window's thread at Normal
        /// priority, so the caller waits until the call returns.
        /// </summary>
        private void ExitExecute() {
            Window view = ViewRegistry.Instance.GetView(this);
            NonRectWindow win = (NonRectWindow)view;
            win.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)win.AnimatedClose);
        }
        #endregion
    }
}
