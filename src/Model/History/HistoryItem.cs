using System;
using System.IO;
using System.Windows.Media.Imaging;
using FMDownloaderSDK;

namespace VideoDownloader.Model.History
{
    /// <summary>
    /// One finished download as the history keeps it.
    /// </summary>
    [Serializable]
    public class HistoryItem
    {
        // A BitmapSource once loaded, kept as object so the class loads where WPF is missing.
        [NonSerialized]
        private object _thumbnail;

        public string Title { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// The playlist the video came from, if any.
        /// </summary>
        public string AnotherUrl { get; set; }

        public string OutputPath { get; set; }

        public string ThumbnailPath { get; set; }

        public DateTime Time { get; set; }

        public SiteID SiteId { get; set; }

        public TimeSpan Duration { get; set; }

        public long Size { get; set; }

        public bool IsAdult { get; set; }

        /// <summary>
        /// The image at ThumbnailPath, read once; null when there is none.
        /// </summary>
        public BitmapSource Thumbnail
        {
            get
            {
                if (_thumbnail == null && !string.IsNullOrEmpty(ThumbnailPath) && File.Exists(ThumbnailPath))
                {
                    try
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.UriSource = new Uri(Path.GetFullPath(ThumbnailPath));
                        image.EndInit();
                        image.Freeze();
                        _thumbnail = image;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return (BitmapSource) _thumbnail;
            }
        }
    }
}
