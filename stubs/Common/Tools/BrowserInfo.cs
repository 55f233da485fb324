// Replaces the maker's Common library (Common.Tools.BrowserInfo): reads the installed browsers'
// versions from the registry; "" when a browser is not found.
using System;
using Common.Interfaces;
using Microsoft.Win32;

namespace Common.Tools
{
    public class BrowserInfo : IBrowserInfo
    {
        public string GetIEVersion()
        {
            return ReadValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion")
                   ?? ReadValue(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version")
                   ?? string.Empty;
        }

        public string GetFirefoxVersion()
        {
            return ReadValue(Registry.LocalMachine, @"SOFTWARE\Mozilla\Mozilla Firefox", "CurrentVersion")
                   ?? ReadValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Mozilla\Mozilla Firefox", "CurrentVersion")
                   ?? ReadValue(Registry.CurrentUser, @"SOFTWARE\Mozilla\Mozilla Firefox", "CurrentVersion")
                   ?? string.Empty;
        }

        public string GetChromeVersion()
        {
            return ReadValue(Registry.CurrentUser, @"Software\Google\Chrome\BLBeacon", "version")
                   ?? ReadValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Google\Update\Clients\{8A69D345-D564-463c-AFF1-A69D9E530F96}", "pv")
                   ?? ReadValue(Registry.LocalMachine, @"SOFTWARE\Google\Update\Clients\{8A69D345-D564-463c-AFF1-A69D9E530F96}", "pv")
                   ?? string.Empty;
        }

        internal static string ReadValue(RegistryKey root, string path, string name)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    return key == null ? null : key.GetValue(name) as string;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
