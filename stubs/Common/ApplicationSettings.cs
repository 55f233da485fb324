// Replaces the maker's Common library (Common.ApplicationSettings): the settings shared by the
// maker's programs. This one keeps the user id, the first-run flag and the main window size in
// the registry under HKCU\Software\SelneLix\Common; the version is the entry assembly's.
using System;
using System.ComponentModel;
using System.Globalization;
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
        private Size _mainViewSize = Size.Empty;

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

                double width, height;
                if (double.TryParse(key.GetValue("MainViewWidth") as string, NumberStyles.Float, CultureInfo.InvariantCulture, out width)
                    && double.TryParse(key.GetValue("MainViewHeight") as string, NumberStyles.Float, CultureInfo.InvariantCulture, out height))
                {
                    _mainViewSize = new Size(width, height);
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
        /// The last size of the main window, saved on every change; Size.Empty until one was saved.
        /// </summary>
        public Size MainViewSize
        {
            get { return _mainViewSize; }
            set
            {
                _mainViewSize = value;
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    key.SetValue("MainViewWidth", value.Width.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("MainViewHeight", value.Height.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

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
