// Replaces the maker's FmUpdater library: asks the update address from the settings
// (appSettings "UpdateAddress") for the latest version of a program and compares it with the
// running one. The server answers GET <address>?app=<app>&lang=<culture> with a version string.
using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Text;

namespace FmUpdater
{
    public enum AppType
    {
        Y2Mp3C
    }

    public class UpdateStatus
    {
        public bool IsUpdateAvailable { get; set; }
    }

    public static class AppUpdater
    {
        static AppUpdater()
        {
            UpdateAddress = ConfigurationManager.AppSettings["UpdateAddress"];
        }

        public static string UpdateAddress { get; set; }

        /// <summary>
        /// Never throws: no address, a network failure or an answer that is not a version gives
        /// no update.
        /// </summary>
        public static UpdateStatus CheckForUpdate(AppType app, Version current, CultureInfo culture)
        {
            string address = UpdateAddress;
            if (string.IsNullOrEmpty(address))
            {
                return new UpdateStatus();
            }
            try
            {
                string answer;
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    answer = client.DownloadString(address + "?app=" + app + "&lang=" + culture.Name);
                }
                Version newVersion = Version.Parse(answer.Trim());
                return new UpdateStatus { IsUpdateAvailable = newVersion > current };
            }
            catch (Exception)
            {
                return new UpdateStatus();
            }
        }
    }
}
