// Replaces the maker's Common library (Common.ApplicationSettings): the settings shared by the
// maker's programs. This one keeps the user id, the first-run flag and the main window size in
// the registry under HKCU\Software\SelneLix\Common; the version is the entry assembly's.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;

namespace Common
{
    public enum ApplicationType
    {
        [Description("SelneLix")]
        SelneLix
    }

    public class ApplicationSettings
    {
        private const string RegistryPath = @"Software\SelneLix\Common";

        private static readonly ApplicationSettings _instance = new ApplicationSettings();

        private readonly Guid _userId;
        private readonly bool _isFirstRun;

        private ApplicationSettings()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                var userId = key.GetValue("UserID") as string;
                // No user id stored yet: this is the first run. The new id is saved at once, so
                // the next run is no longer a first one and keeps the same id.
                _isFirstRun = userId == null || !Guid.TryParse(userId, out _userId);
                if (_isFirstRun)
                {
                    _userId = Guid.NewGuid();
                    key.SetValue("UserID", _userId.ToString());
                }
            }
        }

        public static ApplicationSettings Instance
        {
            get { return _instance; }
        }

        public static ApplicationType CurrentApplication
        {
            get { return ApplicationType.SelneLix; }
        }

        public bool UseRealtimeExtractIfAvailable { get; set; }

        /// <summary>
        /// The last normal-state size of the main window.
        /// </summary>
        public Size MainViewSize { get; set; }

        public Guid UserID
        {
            get { return _userId; }
        }

        public Version Version
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version; }
        }

        /// <summary>
        /// True during the run that first saved the settings on this account.
        /// </summary>
        public bool IsFirstRun
        {
            get { return _isFirstRun; }
        }
    }
}
