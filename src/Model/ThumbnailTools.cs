/*
 * Loads thumbnail images into Bitmaps, either from a URL with optional cookies and proxy or from a
 * file, and returns null instead of throwing when that fails. Both paths decode into an Image and
 * copy it into a new Bitmap, so the stream or file can be released once the method returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using NLog;

namespace VideoDownloader.Model
{
    public class ThumbnailTools : IThumbnailTools
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public Bitmap LoadImage(string url, CookieContainer cookies, bool useProxy, Proxy proxy)
        {
            try
            {
                var request = (HttpWebRequest) WebRequest.Create(url);
                if (cookies != null)
                    request.CookieContainer = cookies;
                // The proxy is set only when it is both requested and given; otherwise the request
                // keeps its default proxy.
                if (useProxy && proxy != null)
                {
                    var webProxy = new WebProxy(proxy.Address, proxy.Port);
                    if (!string.IsNullOrEmpty(proxy.Login))
                        webProxy.Credentials = new NetworkCredential(proxy.Login, proxy.Password);
                    request.Proxy = webProxy;
                }
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    // Image.FromStream needs its stream alive as long as the image, so the bytes
                    // are buffered and copied into an independent Bitmap.
                    stream.CopyTo(memory);
                    memory.Position = 0;
                    using (var image = Image.FromStream(memory))
                    {
                        return new Bitmap(image);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at Info level, with the exception message only.
                _logger.Info("Thumbnail not loaded from " + url + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A copy of the image at path, so the file is not kept open; null when it cannot be read.
        /// </summary>
        public static Bitmap LoadThumbnailFromDisk(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                using (var image = Image.FromFile(path))
                {
                    return new Bitmap(image);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
