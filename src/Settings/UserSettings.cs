/*
 * Keeps the user's settings as a process-wide singleton, built on first access to Instance. The
 * constructor reads one serialized Data object from the current user's registry key and falls back
 * to defaults if the value is absent or unreadable. It then repairs the object: at least one
 * recent folder, an automation folder, and one iTunes checkbox entry per conversion type.
 * Properties read and write Data directly, and nothing reaches the registry until SaveToRegistry
 * serializes the whole object and raises SettingsSaved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using FMDownloaderSDK;
using Microsoft.Win32;
using NLog;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Settings
{
    /// <summary>
    /// The user's choices. Read from HKCU\Software\SelneLix on first use and written back by
    /// SaveToRegistry, as one binary value.
    /// </summary>
    public class UserSettings : IUserSettings
    {
        private const string RegistryPath = @"Software\SelneLix";
        private const string RegistryValueName = "UserSettings";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy's default mode builds the instance once, even when several threads ask at the same
        /// time.
        /// </summary>
        private static readonly Lazy<UserSettings> _instance = new Lazy<UserSettings>(() => new UserSettings());
        private readonly Data _data;

        /// <summary>
        /// The stored bytes depend on this class's fields. Renaming or retyping a field can make
        /// older stored values fail to load, and then Load logs the failure and defaults are used.
        /// </summary>
        [Serializable]
        private class Data
        {
            public bool HideToTray;
            public bool ProxyEnabled;
            /// <summary>
            /// These initializers only apply to a fresh Data. BinaryFormatter does not run them
            /// when deserializing, so loaded objects take every value from the stored bytes.
            /// </summary>
            public bool ShowPopups = true;
            public bool IsAutomationEnabled;
            public string MasterPassword;
            public SiteID LastSelectedAccountType = SiteID.YouTube;
            public List<Account> Accounts = new List<Account>();
            public AutoAction AutomationAction;
            public AutoQuality AutomationQuality;
            public string AutomationOutputFolder;
            public int LastSelectedQuality;
            public PlaylistQuality LastSelectedPlaylistQuality;
            public List<string> LastSelectedFolders = new List<string>();
            public ConversionType LastSelectedConversion = ConversionType.MP3;
            public TaskAction LastSelectedAction;
            public List<MutableTuple<ConversionType, bool>> ITunesCheckBoxStates = new List<MutableTuple<ConversionType, bool>>();
        }

        private UserSettings()
        {
            // Load gives null both when nothing is stored and when reading fails.
            _data = Load() ?? new Data();
            // From here on the list holds at least one folder, which makes the index 0 read below
            // safe.
            if (_data.LastSelectedFolders.Count == 0)
                _data.LastSelectedFolders.Add(DefaultOutputFolder);
            if (_data.AutomationOutputFolder == null)
                _data.AutomationOutputFolder = _data.LastSelectedFolders[0];
            // Existing entries keep their state, and only conversion types without an entry are
            // added unchecked. A type added to the enum therefore gets an entry on the next start.
            foreach (ConversionType type in Enum.GetValues(typeof(ConversionType)))
            {
                if (_data.ITunesCheckBoxStates.All(pair => pair.Item1 != type))
                    _data.ITunesCheckBoxStates.Add(new MutableTuple<ConversionType, bool>(type, false));
            }
        }

        public static UserSettings Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// %AppData%\SelneLix: history and saved tasks.
        /// </summary>
        public static string DefaultFVDPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelneLix"); }
        }

        public static string DefaultPersistentPath
        {
            get { return Path.Combine(DefaultFVDPath, "Persistent"); }
        }

        private static string DefaultOutputFolder
        {
            get
            {
                // MyVideos can map to an empty path, and then the Documents folder is used.
                string videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                return string.IsNullOrEmpty(videos) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : videos;
            }
        }

        public event SettingsSavedEventHandler SettingsSaved;

        public bool HideToTray
        {
            get { return _data.HideToTray; }
            set { _data.HideToTray = value; }
        }

        public bool ProxyEnabled
        {
            get { return _data.ProxyEnabled; }
            set { _data.ProxyEnabled = value; }
        }

        public bool ShowPopups
        {
            get { return _data.ShowPopups; }
            set { _data.ShowPopups = value; }
        }

        public bool IsAutomationEnabled
        {
            get { return _data.IsAutomationEnabled; }
            set { _data.IsAutomationEnabled = value; }
        }

        /// <summary>
        /// Set while adult sites are locked; null or empty when they are not.
        /// </summary>
        public string MasterPassword
        {
            get { return _data.MasterPassword; }
            set { _data.MasterPassword = value; }
        }

        /// <summary>
        /// Adult thumbnails are hidden while adult sites are locked.
        /// </summary>
        public bool HideAdultThumbs
        {
            // Derived from MasterPassword and never stored on its own.
            get { return !string.IsNullOrEmpty(_data.MasterPassword); }
        }

        public SiteID LastSelectedAccountType
        {
            get { return _data.LastSelectedAccountType; }
            set { _data.LastSelectedAccountType = value; }
        }

        public List<Account> Accounts
        {
            // The live list is returned, so callers edit it in place and their changes are written
            // on the next SaveToRegistry.
            get { return _data.Accounts; }
        }

        public AutoAction AutomationAction
        {
            get { return _data.AutomationAction; }
            set { _data.AutomationAction = value; }
        }

        public AutoQuality AutomationQuality
        {
            get { return _data.AutomationQuality; }
            set { _data.AutomationQuality = value; }
        }

        public string AutomationOutputFolder
        {
            get { return _data.AutomationOutputFolder; }
            set { _data.AutomationOutputFolder = value; }
        }

        /// <summary>
        /// The quality ID last confirmed in the quality dialog.
        /// </summary>
        public int LastSelectedQuality
        {
            get { return _data.LastSelectedQuality; }
            set { _data.LastSelectedQuality = value; }
        }

        public PlaylistQuality LastSelectedPlaylistQuality
        {
            get { return _data.LastSelectedPlaylistQuality; }
            set { _data.LastSelectedPlaylistQuality = value; }
        }

        /// <summary>
        /// Recent output folders, latest first.
        /// </summary>
        public List<string> LastSelectedFolders
        {
            // Like Accounts, this is the live list with no setter. The constructor guarantees it
            // is non-empty at load.
            get { return _data.LastSelectedFolders; }
        }

        public ConversionType LastSelectedConversion
        {
            get { return _data.LastSelectedConversion; }
            set { _data.LastSelectedConversion = value; }
        }

        public TaskAction LastSelectedAction
        {
            get { return _data.LastSelectedAction; }
            set { _data.LastSelectedAction = value; }
        }

        public List<MutableTuple<ConversionType, bool>> iTunesCheckBoxStates
        {
            get { return _data.ITunesCheckBoxStates; }
            set { _data.ITunesCheckBoxStates = value; }
        }

        public void SaveToRegistry()
        {
            using (var memory = new MemoryStream())
            {
                // Serializing before opening the key means a serialization failure leaves the
                // registry untouched and raises no event.
                new BinaryFormatter().Serialize(memory, _data);
                // CreateSubKey opens the key, or creates it the first time.
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    key.SetValue(RegistryValueName, memory.ToArray(), RegistryValueKind.Binary);
                }
            }
            // Copying the handler first keeps a subscriber removed on another thread from making
            // it null between the check and the call.
            var handler = SettingsSaved;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private static Data Load()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath))
                {
                    // A missing key, a missing value or a value that is not binary all end as
                    // null, which means defaults.
                    var bytes = key == null ? null : key.GetValue(RegistryValueName) as byte[];
                    if (bytes == null) return null;
                    using (var memory = new MemoryStream(bytes))
                    {
                        // The cast throws if the stored object is not a Data, and the catch below
                        // turns that into defaults.
                        return (Data) new BinaryFormatter().Deserialize(memory);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is caught, registry access and deserialization alike, so startup
                // never stops on bad settings.
                _logger.WarnException("User settings not loaded, defaults used", ex);
                return null;
            }
        }
    }
}
