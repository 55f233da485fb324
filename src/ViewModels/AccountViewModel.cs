using System.Windows.Input;
using Common.Mediator;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// One stored account in the options list. Its own EditAccountViewModel backs the edit
    /// drop-out; a confirmed edit replaces Account and asks the credentials list to regroup.
    /// </summary>
    public class AccountViewModel : ViewModelBase
    {
        /// <summary>
        /// The separator placed after each site group; its Site is default(SiteID), so regrouping
        /// drops the old separators.
        /// </summary>
        public static readonly AccountViewModel Empty = new AccountViewModel(new Account(default(SiteID)));

        private Account _account;
        private readonly EditAccountViewModel _editViewModel;

        public AccountViewModel(Account account)
        {
            _account = account;
            _editViewModel = new EditAccountViewModel(account, false);
            Mediator<ViewModelMessage>.Instance.Register(AccountUpdated, ViewModelMessage.AccountUpdated);
        }

        public Account Account
        {
            get { return _account; }
        }

        public SiteID Site
        {
            get { return _account.Site; }
        }

        public EditAccountViewModel EditViewModel
        {
            get { return _editViewModel; }
        }

        public ICommand RemoveAccountCommand { get; set; }

        private void AccountUpdated(object editViewModel)
        {
            // Every account view model hears every update; only the owner of the edited view
            // model takes it.
            if (!ReferenceEquals(editViewModel, _editViewModel)) return;
            _account = _editViewModel.Account;
            OnPropertyChanged("Account");
            OnPropertyChanged("Site");
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.NeededToUpdateAccounts, this);
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseAddAccountDropOut, this);
        }
    }
}
