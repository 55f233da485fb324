/*
 * Exercises the account options through the view models: an account added through the add view
 * model of CredentialsViewModel must reach UserSettings.Instance.Accounts and the grouped list,
 * and edits and removals must show in both. A cancelled edit must bring back the stored values.
 * The tests share the process-wide UserSettings singleton, so each one uses a login made unique by
 * a fresh GUID and removes what it stored in a finally block. LastSelectedAccountType is saved and
 * put back the same way.
 */
using System;
using System.Linq;
using FMDownloaderSDK;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;
using Xunit;

namespace SelneLix.Tests
{
    public class AccountTests
    {
        [Fact]
        public void AccountIsAddedEditedAndRemovedThroughTheOptions()
        {
            var credentials = new CredentialsViewModel();
            var add = credentials.AddAccountViewModel;
            // The GUID suffix lets the test find its own entry among accounts already in the
            // shared settings and clean it up by login.
            string login = "user-" + Guid.NewGuid().ToString("N");
            add.SelectedAccountType = add.AccountTypes.First();
            var site = add.SelectedAccountType.Site;
            add.Login = login;
            add.AccountPassword = "secret";
            add.ConfirmAccountAdditionCommand.Execute(null);

            // The assert builds a fresh Account, so it passes only through Account's value
            // equality over login, password and site.
            Assert.Contains(new Account(login, "secret", site), UserSettings.Instance.Accounts);
            var list = credentials.Accounts.ToList();
            // Single fails if the login is listed zero times or more than once.
            var viewModel = list.Single(a => a.Account.Login == login);
            // The site group ends with the shared separator.
            Assert.Same(AccountViewModel.Empty, list[list.FindLastIndex(a => a.Site == site) + 1]);

            // The edit goes through the account's own EditViewModel, and the same AccountViewModel
            // instance is expected to carry the new login afterwards.
            viewModel.EditViewModel.Login = login + "-edited";
            viewModel.EditViewModel.ConfirmAccountAdditionCommand.Execute(null);

            Assert.Equal(login + "-edited", viewModel.Account.Login);
            Assert.Contains(new Account(login + "-edited", "secret", site), UserSettings.Instance.Accounts);
            // The old entry must be replaced, not kept next to the edited one.
            Assert.DoesNotContain(new Account(login, "secret", site), UserSettings.Instance.Accounts);

            // The command takes the view model to remove as its parameter.
            viewModel.RemoveAccountCommand.Execute(viewModel);

            Assert.DoesNotContain(viewModel, credentials.Accounts);
            // viewModel.Account still refers to the edited account, so this checks that the edited
            // entry left the settings.
            Assert.DoesNotContain(viewModel.Account, UserSettings.Instance.Accounts);

            // With no type picked the account is stored for any site, and that is remembered.
            var lastType = UserSettings.Instance.LastSelectedAccountType;
            // The try/finally leaves the shared settings as they were for later tests even if an
            // assertion fails.
            try
            {
                // The same add view model is reused after its first confirmed addition.
                add.SelectedAccountType = null;
                add.Login = login;
                add.AccountPassword = "secret";
                add.ConfirmAccountAdditionCommand.Execute(null);

                Assert.Contains(new Account(login, "secret", SiteID.AutoDetect), UserSettings.Instance.Accounts);
                Assert.Equal(SiteID.AutoDetect, UserSettings.Instance.LastSelectedAccountType);
            }
            finally
            {
                // Removing by login clears the AutoDetect entry and any leftover of this login.
                UserSettings.Instance.Accounts.RemoveAll(account => account.Login == login);
                UserSettings.Instance.LastSelectedAccountType = lastType;
            }
        }

        /// <summary>
        /// A login remembered after the start (the login window adds it to the stored accounts) is
        /// listed when Options opens, and an edit there stores exactly the listed accounts.
        /// </summary>
        [Fact]
        public void RememberedLogin_IsListedInOptions_AndKeptByAnEdit()
        {
            var main = new MainViewModel();
            var site = AccountType.SupportedAccountTypes.First().Site;
            var remembered = new Account("remembered-" + Guid.NewGuid().ToString("N"), "pw", site);
            // The account is added straight to the settings after MainViewModel is built, so it is
            // listed only if LoadAccounts reads the settings again.
            UserSettings.Instance.Accounts.Add(remembered);
            try
            {
                main.Credentials.LoadAccounts();
                var viewModel = main.Credentials.Accounts.Single(a => a.Account.Equals(remembered));

                viewModel.EditViewModel.AccountPassword = "changed";
                viewModel.EditViewModel.ConfirmAccountAdditionCommand.Execute(null);

                // Separator entries are dropped, and Assert.Equal on sequences checks count and
                // order, so the stored accounts must match the listed ones item for item.
                var listed = main.Credentials.Accounts.Where(a => a != AccountViewModel.Empty).Select(a => a.Account);
                Assert.Equal(listed, UserSettings.Instance.Accounts);
                Assert.Contains(new Account(remembered.Login, "changed", site), UserSettings.Instance.Accounts);
            }
            finally
            {
                UserSettings.Instance.Accounts.RemoveAll(account => account.Login == remembered.Login);
            }
        }

        [Fact]
        public void CancelledEditRestoresTheStoredValues()
        {
            var account = new Account("bob", "pw", AccountType.SupportedAccountTypes.First().Site);
            var viewModel = new AccountViewModel(account);

            viewModel.EditViewModel.Login = "eve";
            viewModel.EditViewModel.AccountPassword = "other";
            // Cancel must put the edit fields back to the values of the account the view model was
            // built from.
            viewModel.EditViewModel.CancelAccountAdditionCommand.Execute(null);

            Assert.Equal("bob", viewModel.EditViewModel.Login);
            Assert.Equal("pw", viewModel.EditViewModel.AccountPassword);
            // Same checks that the account object is not replaced by a cancelled edit.
            Assert.Same(account, viewModel.Account);
        }
    }
}
