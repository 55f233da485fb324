/*
 * Holds a site login as immutable values. Equality and hashing are both based on login, password
 * and site, so accounts can be compared or used as dictionary keys.
 */
using System;
using FMDownloaderSDK;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// A login for a video site; two accounts are equal when login, password and site are.
    /// </summary>
    [Serializable]
    public class Account
    {
        /// <summary>
        /// An account with empty credentials, distinct from one built with null strings.
        /// </summary>
        public Account(SiteID site) : this(string.Empty, string.Empty, site)
        {
        }

        public Account(string login, string password, SiteID site)
        {
            Login = login;
            Password = password;
            Site = site;
        }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public SiteID Site { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Account;
            // String == is ordinal and case-sensitive, so "User" and "user" are different
            // accounts.
            return other != null && other.Login == Login && other.Password == Password && other.Site == Site;
        }

        public override int GetHashCode()
        {
            // Null is hashed like the empty string. Equals still separates them, which does not
            // break the hash rule. Arithmetic wraps on overflow.
            return ((Login ?? string.Empty).GetHashCode() * 31 + (Password ?? string.Empty).GetHashCode()) * 31 + (int) Site;
        }
    }
}
