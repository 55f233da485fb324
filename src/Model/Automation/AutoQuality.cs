using System.Collections.Generic;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Model.Automation
{
    /// <summary>
    /// The quality a one-click download takes.
    /// </summary>
    public enum AutoQuality
    {
        [LocalizableDescription("LblBestQuality")]
        Best,
        [LocalizableDescription("FullHDQuality")]
        HD1080,
        [LocalizableDescription("HDQuality")]
        HD720,
        [LocalizableDescription("DVDQuality")]
        Medium480,
        [LocalizableDescription("TVQuality")]
        Low360,
        [LocalizableDescription("MobileQuality")]
        Mobile240
    }

    public static class AutoQualityExtensions
    {
        /// <summary>
        /// Best takes the tallest link; the others the tallest link not above their line count,
        /// else the lowest one. Null for an empty list.
        /// </summary>
        public static Link PickLink(this AutoQuality quality, IList<Link> links)
        {
            switch (quality)
            {
                case AutoQuality.HD1080: return PlaylistQualityExtensions.PickLink(links, 1080);
                case AutoQuality.HD720: return PlaylistQualityExtensions.PickLink(links, 720);
                case AutoQuality.Medium480: return PlaylistQualityExtensions.PickLink(links, 480);
                case AutoQuality.Low360: return PlaylistQualityExtensions.PickLink(links, 360);
                case AutoQuality.Mobile240: return PlaylistQualityExtensions.PickLink(links, 240);
                default: return PlaylistQualityExtensions.PickLink(links, int.MaxValue);
            }
        }
    }
}
