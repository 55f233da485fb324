/*
 * Backs a password dialog that serves three states: setting a lock password, unlocking, and
 * confirming an adult video. The constructor picks an icon and title from the state and starts
 * with an empty password and no error shown. The OK command checks the password by state. On
 * success it sets DialogResult to true on the view that ViewRegistry holds for this view model. On
 * failure it sets IsPasswordIncorrect, which the Password setter clears when the text changes.
 */
using System.Windows;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using Common.ViewModels;
using VideoDownloader.Enums;
using VideoDownloader.Properties;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    public class LockAdultSitesViewModel : ViewModelBase
    {
        private System.Drawing.Bitmap _markImage;
        private string _titleText;
        private string _password;
        /// <summary>
        /// Fixed at construction; it picks both the initial icon and title and how OK checks the
        /// password.
        /// </summary>
        private readonly LockViewModelState _state;
        private DelegateCommand _okCommand;
        private bool _isPasswordIncorrect;
        private bool _isPasswordShowed;

        public LockAdultSitesViewModel(LockViewModelState state)
        {
            _state = state;
            InitializeMarkAndTitleByState();
            
            // Going from null to empty raises the Password notification; the error flag is then
            // reset explicitly, in case the order of these two lines changes.
            Password = string.Empty;
            IsPasswordIncorrect = false;
        }

        private void InitializeMarkAndTitleByState()
        {
            // A state not listed here leaves the icon and title null.
            switch (_state)
            {
                case LockViewModelState.Lock:
                    InitializeLockState();
                    break;
                
                case LockViewModelState.Unlock:
                    InitializeUnlockState();
                    break;

                case LockViewModelState.AdultDetected:
                    InitializeAdultDetectedState();
                    break;
            }
        }

        private void InitializeAdultDetectedState()
        {
            MarkImage = Resources.warning;
            TitleText = DravotoVideoDownloader.WndTextProceedAdultVideo;
        }

        private void InitializeUnlockState()
        {
            MarkImage = Resources.warning;
            TitleText = DravotoVideoDownloader.WndTextUnlockPassword;
        }

        private void InitializeLockState()
        {
            TitleText = DravotoVideoDownloader.WndTextLockPassword;    
            MarkImage = Resources.confirm;
        }

        public System.Drawing.Bitmap MarkImage
        {
            get { return _markImage;}
            set
            {
                if (_markImage == value )
                    return;

                _markImage = value;
                OnPropertyChanged("MarkImage");
            }
        }

        public string TitleText
        {
            get { return _titleText; }
            set
            {
                if (_titleText == value)
                    return;

                _titleText = value;
                OnPropertyChanged("TitleText");
            }
        }

        public string Password
        {
            get { return _password; }
            // Any edit clears the error flag, so the incorrect-password message goes away as the
            // user types; assigning the same text leaves it as it is.
            set
            {
                if (_password == value)
                    return;

                IsPasswordIncorrect = false;
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public bool IsPasswordShowed
        {
            get { return _isPasswordShowed; }
            // There is no equality check, so every assignment raises the notification.
            set
            {
                _isPasswordShowed = value;
                OnPropertyChanged("IsPasswordShowed");
            }
        }

        public bool IsPasswordIncorrect
        {
            get { return _isPasswordIncorrect; }
            set
            {
                _isPasswordIncorrect = value;
                OnPropertyChanged("IsPasswordIncorrect");
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (null == _okCommand)
                {
                    _okCommand = new DelegateCommand(OkCommandExecute);
                }

                return _okCommand;
            }
        }

        /// <summary>
        /// In Unlock and AdultDetected states the text must equal the stored master password
        /// exactly, by ordinal comparison. In Lock state any text that is not blank is accepted, so
        /// "   " is rejected. On failure the dialog stays open with the error flag set.
        /// </summary>
        private void OkCommandExecute()
        {
            if (_state == LockViewModelState.Unlock || _state == LockViewModelState.AdultDetected)
            {
                if (Password != UserSettings.Instance.MasterPassword)
                {
                    IsPasswordIncorrect = true;
                }
                else
                {
                    var view = ViewRegistry.Instance.GetView(this);
                    view.DialogResult = true;
                }
            }
            else if (_state == LockViewModelState.Lock)
            {
                if (string.IsNullOrWhiteSpace(Password))
                {
                    IsPasswordIncorrect = true;
                }
                else
                {
                    var view = ViewRegistry.Instance.GetView(this);
                    view.DialogResult = true;
                }
            }
        }
    }
}
