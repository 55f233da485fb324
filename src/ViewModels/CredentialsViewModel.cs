/*
 * Maintains the account list shown in the login settings, built from the accounts in UserSettings.
 * Accounts are grouped by site, and an AccountViewModel.Empty separator follows each group. The
 * same grouping is redone after a removal, an addition or a change. Additions and changes arrive
 * as mediator messages, and they all share one remove command. The list box is shown only while
 * the collection has items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Common.Commands;
using Common.Mediator;
using FMDownloaderSDK;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using System.Windows.Input;
using Account = VideoDownloader.Model.Parsing.Account;

namespace VideoDownloader.ViewModels
{
    public class CredentialsViewModel : Common.ViewModels.ViewModelBase
    {
        public CredentialsViewModel()
        {
            var userSettings = UserSettings.Instance;
            _listBoxVisibility = false;
            // The add-account form starts with the last account type the user chose.
            _addAccountViewModel = new EditAccountViewModel(new Account(userSettings.LastSelectedAccountType), true);

            Mediator<ViewModelMessage>.Instance.Register(AccountAdditionConfirmed, ViewModelMessage.NewAccountCreated);
            Mediator<ViewModelMessage>.Instance.Register(AccountChanged, ViewModelMessage.NeededToUpdateAccounts);

            // Accounts is created here, after the handlers are registered but before any of them
            // can touch it.
            LoadAccounts();
        }

        private void AccountsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Attached only to the collection made in LoadAccounts. RegroupAccounts refills that
            // same instance, so the handler stays attached.
            ListBoxVisibility = Accounts.Count > 0;
        }


        public ObservableCollection<AccountViewModel> Accounts { get; set; }
        private bool _listBoxVisibility;
        private DelegateCommand<AccountViewModel> _removeAccountCommand;
        private EditAccountViewModel _addAccountViewModel;

        public bool ListBoxVisibility
        {
            get { return _listBoxVisibility; }
            set
            {
                if (_listBoxVisibility == value) return;
                _listBoxVisibility = value;
                OnPropertyChanged("ListBoxVisibility");
            }
        }

        public EditAccountViewModel AddAccountViewModel
        {
            get { return _addAccountViewModel; }
            set
            {
                if (ReferenceEquals(_addAccountViewModel, value)) return;
                _addAccountViewModel = value;
                OnPropertyChanged("AddAccountViewModel");
            }
        }

        public ICommand RemoveAccountCommand
        {
            get
            {
                if (_removeAccountCommand == null)
                {
                    _removeAccountCommand = new DelegateCommand<AccountViewModel>(RemoveAccount);
                }
                return _removeAccountCommand;
            }
        }

        private void RemoveAccount(AccountViewModel accountViewModel)
        {
            if (accountViewModel == null) return;
            // The view model is removed first so the regroup does not bring the account back, and
            // the settings list drops the same account.
            Accounts.Remove(accountViewModel);
            UserSettings.Instance.Accounts.Remove(accountViewModel.Account);

            RegroupAccounts(Accounts);
        }

        private void AccountAdditionConfirmed(object obj)
        {
            var account = _addAccountViewModel.Account;
            // An account already in the settings, as judged by Contains, is ignored and the form
            // keeps its values.
            if (UserSettings.Instance.Accounts.Contains(account))
                return;
            UserSettings.Instance.Accounts.Add(account);
            var accountViewModel = new AccountViewModel(account);
            accountViewModel.RemoveAccountCommand = RemoveAccountCommand;
            var accounts = Accounts.ToList();
            accounts.Add(accountViewModel);
            RegroupAccounts(accounts);
            // The form is cleared only after a successful addition.
            _addAccountViewModel.ResetLoginPassword();
        }

        private void AccountChanged(object obj)
        {
            RegroupAccounts(Accounts);
            UserSettings.Instance.Accounts.Clear();
            // Settings are rebuilt from the regrouped list with separators removed. An account
            // whose site is the default SiteID is filtered out by the regroup and so is not
            // written back.
            UserSettings.Instance.Accounts.AddRange(Accounts.Where(accountViewModel => accountViewModel != AccountViewModel.Empty).Select(accountViewModel => accountViewModel.Account));
        }

        private void RegroupAccounts(IEnumerable<AccountViewModel> accounts)
        {
            var viewModels = GroupAccounts(accounts);
            // Clears and refills the existing collection rather than replacing it, so bindings and
            // the CollectionChanged handler keep working.
            Accounts.Clear();
            foreach (var viewModel in viewModels)
            {
                Accounts.Add(viewModel);
            }
        }

        /// <summary>
        /// Each loaded view model gets the shared remove command before it is grouped.
        /// </summary>
        public void LoadAccounts()
        {
            var viewModels = UserSettings.Instance.Accounts.Select(acc => new AccountViewModel(acc)).ToList();
            foreach (var viewModel in viewModels)
            {
                viewModel.RemoveAccountCommand = RemoveAccountCommand;
            }
            Accounts = new ObservableCollection<AccountViewModel>(GroupAccounts(viewModels));
            Accounts.CollectionChanged += AccountsCollectionChanged;
            ListBoxVisibility = Accounts.Count > 0;
        }

        /// <summary>
        /// Groups are ordered by SiteID value, and accounts keep their order within a group. For
        /// example, A(site 2), B(site 1), C(site 2) give B, Empty, A, C, Empty. Accounts with the
        /// default SiteID are dropped.
        /// </summary>
        private static List<AccountViewModel> GroupAccounts(IEnumerable<AccountViewModel> accounts)
        {
            var siteAccGroups =
                    accounts
                            .Where(acc => acc.Site != default(SiteID))
                            .GroupBy(acc => acc.Site)
                            .OrderBy(group => group.Key);
            var siteAcc = new List<AccountViewModel>();
            foreach (var group in siteAccGroups)
            {
                siteAcc.AddRange(group.ToList());
                siteAcc.Add(AccountViewModel.Empty);
            }
            return siteAcc;
        }
    }
}
