/*
 * Edits one account's login, password and site type in a dialog, either for a new account or for
 * an existing one. The constructor copies the incoming account and keeps that original instance
 * for later. Confirm and cancel commands send a mediator message carrying this view model, and
 * which message depends on whether the account is new and whether its fields are filled. After
 * that, the fields are cleared or rolled back to the last confirmed account.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Mediator;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    public class EditAccountViewModel : ViewModelBase
    {
        private string _login;
        private string _accountPassword;
        private string _headerText;
        /// <summary>
        /// Header texts for the two modes. SetHeaderText picks one of them once, from the
        /// constructor.
        /// </summary>
        private readonly string _newAccountHeaderText = DravotoCommon.WndBtnAddAccount;
        private readonly string _editAccountHeaderText = DravotoCommon.WndHeaderEditAccount;
        private readonly bool _isNewAccount;
        private bool _isPasswordShowed;
        private DelegateCommand _confirmAccountAdditionCommand;
        private DelegateCommand _cancelAccountAdditionCommand;
        private DelegateCommand _changePasswordVisibilityCommand;
        private AccountType _selectedAccountType;
        /// <summary>
        /// Holds the last confirmed state of the account. Cancelling an edit restores from it, and
        /// confirming an edit replaces it.
        /// </summary>
        private Account _notChangedAccount;

        #region constructor

        /// <summary>
        /// The account type is looked up only when a real site is set. With SiteID.None it stays
        /// null, so Site reports AutoDetect.
        /// </summary>
        public EditAccountViewModel(Account account, bool isNewAccount)
        {
            _login = account.Login;
            _accountPassword = account.Password;
            _notChangedAccount = account;
            _isNewAccount = isNewAccount;
            SetHeaderText();
            IsPasswordShowed = false;
            AccountTypes = new ObservableCollection<AccountType>(AccountType.SupportedAccountTypes);
            if (account.Site != SiteID.None)
            {
                SelectedAccountType = GetAccountType(account.Site);
            }
        }

        /// <summary>
        /// Returns null when no supported account type has the given site.
        /// </summary>
        private AccountType GetAccountType(SiteID site)
        {
            return AccountType.SupportedAccountTypes.Where(acc => acc.Site == site).FirstOrDefault();
        }

        #endregion

        #region properties

        public string Login
        {
            get { return _login; }
            set
            {
                if (_login == value) return;
                _login = value;
                OnPropertyChanged("Login");
            }
        }

        /// <summary>
        /// Unlike Login, this setter raises a change notification even when the value has not
        /// changed.
        /// </summary>
        public string AccountPassword
        {
            get { return _accountPassword; }
            set
            {
                _accountPassword = value;
                OnPropertyChanged("AccountPassword");
            }
        }

        /// <summary>
        /// Creates a new Account from the current fields on every read. Edits are therefore not
        /// written into the account passed to the constructor.
        /// </summary>
        public Account Account
        {
            get
            {
                return new Account(_login, _accountPassword, Site);
            }
        }

        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (_headerText == value) return;
                _headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// With no type selected, AutoDetect is reported instead, so Account always has a site.
        /// </summary>
        private SiteID Site
        {
            get
            {
                if (SelectedAccountType != null)
                {
                    return SelectedAccountType.Site;
                }
                else return SiteID.AutoDetect;
            }
        }

        public Account NotChangedAccount
        {
	        get { return _notChangedAccount; }
        }

        public ObservableCollection<AccountType> AccountTypes { get; set; }

        public AccountType SelectedAccountType
        {
            get
            {
                return _selectedAccountType;
            }
            set
            {
                if (_selectedAccountType == value) return;
                _selectedAccountType = value;
                OnPropertyChanged("SelectedAccountType");

            }
        }

        public bool IsPasswordShowed
        {
            get { return _isPasswordShowed; }
            set
            {
                _isPasswordShowed = value;
                OnPropertyChanged("IsPasswordShowed");
            }
        }

        #endregion

        public ICommand ConfirmAccountAdditionCommand
        {
            get
            {
                if (_confirmAccountAdditionCommand == null)
                {
                    _confirmAccountAdditionCommand = new DelegateCommand(ConfirmAccountAddition);
                }
                return _confirmAccountAdditionCommand;
            }
        }

        public ICommand CancelAccountAdditionCommand
        {
            get
            {
                if (_cancelAccountAdditionCommand == null)
                {
                    _cancelAccountAdditionCommand = new DelegateCommand(CancelAccountAddition);
                }
                return _cancelAccountAdditionCommand;
            }
        }

        public ICommand ChangePasswordVisibilityCommand
        {
            get
            {
                return _changePasswordVisibilityCommand ??
                       (_changePasswordVisibilityCommand = new DelegateCommand(() => IsPasswordShowed = !IsPasswordShowed));
            }
        }

        #region methods

        /// <summary>
        /// Colleagues are notified before the fields change, so they can still read the edited
        /// values from this instance. A new account is cleared, and an existing one is rolled back
        /// to its last confirmed values.
        /// </summary>
        private void CancelAccountAddition()
        {
            if (_isNewAccount)
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CancelAccountCreation, this);
                ResetLoginPassword();
            }
            else
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CancelAccountUpdate, this);
                RestorePreviousAccount();
            }
        }

        private void RestorePreviousAccount()
        {
            Login = _notChangedAccount.Login;
            AccountPassword = _notChangedAccount.Password;
            SelectedAccountType = GetAccountType(_notChangedAccount.Site);
        }

        /// <summary>
        /// For a new account, an empty or whitespace login or password is treated like a cancel and
        /// clears the fields. Otherwise the creation is announced and the chosen site is saved as
        /// the default for next time.
        /// </summary>
        private void ConfirmAccountAddition()
        {
            if (_isNewAccount)
            {
                if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(AccountPassword))
                {
                    Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CancelAccountCreation, this);
                    ResetLoginPassword();
                }
                else
                {
                    Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.NewAccountCreated, this);
                    // With no type picked, the site the account was saved with (AutoDetect) is
                    // remembered.
                    UserSettings.Instance.LastSelectedAccountType = Site;
                }
            }
            else
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.AccountUpdated, this);
                // The confirmed values become the new rollback point, so a later cancel restores
                // to them rather than to the values passed in at construction.
                _notChangedAccount = Account;
            }
        }

        /// <summary>
        /// The field is written directly, without a change notification, because this runs only
        /// during construction.
        /// </summary>
        private void SetHeaderText()
        {
            _headerText = _isNewAccount ? _newAccountHeaderText : _editAccountHeaderText;
        }

        public void ResetLoginPassword()
        {
            Login = string.Empty;
            AccountPassword = string.Empty;
        }
        #endregion
    }
}
