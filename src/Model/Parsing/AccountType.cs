using System.Collections.Generic;
using FMDownloaderSDK;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// A site an account can be kept for, with its display name.
    /// </summary>
    public class AccountType
    {
        private static readonly List<AccountType> _supportedAccountTypes = new List<AccountType>
        {
            new AccountType("YouTube", SiteID.YouTube),
            new AccountType("Facebook", SiteID.Facebook),
            new AccountType("Nicovideo", SiteID.Nicovideo),
            new AccountType("VKontakte", SiteID.Vkontakte),
            new AccountType("Yandex", SiteID.Yandex),
            new AccountType("Mail.Ru", SiteID.Mail_RU)
        };

        private AccountType(string name, SiteID site)
        {
            Name = name;
            Site = site;
        }

        /// <summary>
        /// The same instances on every read, so a selection can be matched by reference.
        /// </summary>
        public static IEnumerable<AccountType> SupportedAccountTypes
        {
            get { return _supportedAccountTypes; }
        }

        public string Name { get; private set; }

        public SiteID Site { get; private set; }
    }
}
