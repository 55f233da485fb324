/*
 * Defines the playlist quality levels, each with a localized label key, and picks one link per
 * video for a level by capping the video height.
 */
using System.Collections.Generic;
using System.Linq;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Model
{
    public enum PlaylistQuality
    {
        [LocalizableDescription("LblBestQuality")]
        Best,
        [LocalizableDescription("MobileQuality")]
        Mobile,
        [LocalizableDescription("TVQuality")]
        TV,
        [LocalizableDescription("DVDQuality")]
        DVD,
        [LocalizableDescription("HDQuality")]
        HD,
        [LocalizableDescription("FullHDQuality")]
        FullHD
    }

    public static class PlaylistQualityExtensions
    {
        /// <summary>
        /// Best takes the tallest link; the others the tallest link not above 240/360/480/720/1080
        /// lines, else the lowest one. Null for an empty list.
        /// </summary>
        public static Link PickLink(this PlaylistQuality quality, IList<Link> links)
        {
            switch (quality)
            {
                case PlaylistQuality.Mobile: return PickLink(links, 240);
                case PlaylistQuality.TV: return PickLink(links, 360);
                case PlaylistQuality.DVD: return PickLink(links, 480);
                case PlaylistQuality.HD: return PickLink(links, 720);
                case PlaylistQuality.FullHD: return PickLink(links, 1080);
                // Best, and any value outside the enum, caps at int.MaxValue, so every link
                // qualifies and the tallest one wins.
                default: return PickLink(links, int.MaxValue);
            }
        }

        internal static Link PickLink(IList<Link> links, int maxHeight)
        {
            var byHeight = links.OrderBy(link => link.VideoSize.Height).ToList();
            // OrderBy is stable, so among equal heights the last listed wins. Example: heights
            // 360, 720, 1080 give 720 for HD; Mobile finds none at or below 240 and takes 360.
            return byHeight.LastOrDefault(link => link.VideoSize.Height <= maxHeight) ?? byHeight.FirstOrDefault();
        }
    }
}
