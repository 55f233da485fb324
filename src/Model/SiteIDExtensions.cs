/*
 * Maps a site to a bundled thumbnail bitmap: YouTube and Facebook have their own, and every other
 * site gets the generic video image.
 */
using System.Drawing;
using FMDownloaderSDK;
using VideoDownloader.Properties;

namespace VideoDownloader.Model
{
    public static class SiteIDExtensions
    {
        public static Bitmap GetSiteThumbnail(this SiteID site)
        {
            switch (site)
            {
                case SiteID.YouTube: return Resources.youtube;
                case SiteID.Facebook: return Resources.facebook;
                default: return Resources.video;
            }
        }
    }
}
