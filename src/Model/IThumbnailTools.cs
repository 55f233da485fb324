using System.Drawing;
using System.Net;

namespace VideoDownloader.Model
{
    public interface IThumbnailTools
    {
        /// <summary>
        /// Downloads the image at url; null when it cannot be had.
        /// </summary>
        Bitmap LoadImage(string url, CookieContainer cookies, bool useProxy, Proxy proxy);
    }
}
