using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Media;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels.Converters
{
    /// <summary>
    /// Gives the icon of a task's site as an ImageSource; an adult task shows the private-video
    /// icon instead while adult thumbnails are hidden.
    /// </summary>
    public class SiteIdToIconConverter
    {
        /// <param name="siteId">The SiteID name or number, as text ("YouTube" or "2").</param>
        /// <param name="isAdult">A bool.</param>
        public object Convert(object siteId, object isAdult, object targetType, object culture)
        {
            Bitmap icon;
            if ((bool)isAdult && UserSettings.Instance.HideAdultThumbs)
            {
                icon = Properties.Resources.privateVideo;
            }
            else
            {
                var site = (SiteID)Enum.Parse(typeof(SiteID), siteId.ToString());
                icon = SiteIDExtensions.GetSiteThumbnail(site);
            }
            return new BitmapToImageSourceConverter().Convert(icon, typeof(ImageSource), null, CultureInfo.CurrentCulture);
        }
    }
}
