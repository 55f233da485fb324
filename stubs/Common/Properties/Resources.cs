// Replaces the maker's Common library images (Common.Properties.Resources): the site logos the
// login window shows, as blank 32x32 placeholders made in code.
using System.Drawing;

namespace Common.Properties
{
    public class Resources
    {
        private static Bitmap _vkontakteBig;
        private static Bitmap _mailBig;
        private static Bitmap _yandexBig;

        public static Bitmap vkontakteBig
        {
            get { return _vkontakteBig ?? (_vkontakteBig = new Bitmap(32, 32)); }
        }

        public static Bitmap mailBig
        {
            get { return _mailBig ?? (_mailBig = new Bitmap(32, 32)); }
        }

        public static Bitmap yandexBig
        {
            get { return _yandexBig ?? (_yandexBig = new Bitmap(32, 32)); }
        }
    }
}
