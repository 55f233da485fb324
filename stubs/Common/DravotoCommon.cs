// Replaces the maker's Common library string resources (Common.DravotoCommon): the shared texts
// as plain English strings.
namespace Common
{
    public static class DravotoCommon
    {
        public static string CapsLockIsTurnOn { get { return "Caps Lock is on"; } }
        public static string FilterAllFiles { get { return "All files (*.*)"; } }
        public static string MsgTextNoFile { get { return "The file was not found. It may have been moved or deleted."; } }
        public static string MsgTextOpeningError { get { return "The file could not be opened."; } }
        public static string MsgTitleNoFile { get { return "File not found"; } }
        public static string MsgTitleOpeningError { get { return "Cannot open the file"; } }
        public static string SSAudioBrowseDots { get { return "Browse..."; } }
        public static string Untitled { get { return "Untitled"; } }
        public static string WndBtnAddAccount { get { return "Add account"; } }
        public static string WndHeaderEditAccount { get { return "Edit account"; } }
        public static string WndLoginButtonDownload { get { return "Download"; } }
        public static string WndTitleLoginFacebook { get { return "Log in to Facebook"; } }
        public static string WndTitleLoginMailRu { get { return "Log in to Mail.Ru"; } }
        public static string WndTitleLoginNicovideo { get { return "Log in to Nicovideo"; } }
        public static string WndTitleLoginVkontakte { get { return "Log in to VK"; } }
        public static string WndTitleLoginYandex { get { return "Log in to Yandex"; } }
        public static string WndTitleLoginYoutube { get { return "Log in to YouTube"; } }
    }
}
