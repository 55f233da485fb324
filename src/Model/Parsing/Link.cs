using System;
using System.ComponentModel;
using System.Windows.Media;
using FMDownloaderSDK;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// One downloadable quality of a video, as offered in the quality dialog.
    /// </summary>
    public class Link : INotifyPropertyChanged
    {
        private readonly QualityInfo _info;
        private readonly TimeSpan _duration;
        // A Brush, kept as object so the class loads where WPF is missing.
        private object _sizeBrush;

        public Link(QualityInfo info, TimeSpan duration)
        {
            _info = info;
            _duration = duration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public QualityInfo DownloadInfo
        {
            get { return _info; }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// The sites give the frame height only, so Width stays 0.
        /// </summary>
        public VideoSize VideoSize
        {
            get { return _info.m_qualityID > 0 ? new VideoSize(0, _info.m_qualityID) : VideoSize.Empty; }
        }

        /// <summary>
        /// Bytes; 0 when the server did not tell.
        /// </summary>
        public long Size
        {
            get { return _info.m_size; }
        }

        public Brush SizeBrush
        {
            get { return (Brush) _sizeBrush; }
            set
            {
                if (ReferenceEquals(_sizeBrush, value)) return;
                _sizeBrush = value;
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("SizeBrush"));
            }
        }

        public VideoFormat VideoType
        {
            get
            {
                switch ((_info.m_extension ?? string.Empty).ToLowerInvariant())
                {
                    case ".flv": return VideoFormat.FLV;
                    case ".mp4":
                    case ".m4v": return VideoFormat.MP4;
                    case ".webm": return VideoFormat.WebM;
                    case ".3gp": return VideoFormat.ThreeGP;
                    default: return VideoFormat.Unknown;
                }
            }
        }

        /// <summary>
        /// The audio an extraction of this link gives: always MP3.
        /// </summary>
        public AudioFormat AudioType
        {
            get { return AudioFormat.MP3; }
        }

        /// <summary>
        /// Extension of the file the action writes: the link's own for a download, ".mp3" for
        /// an audio extraction, the target's for a conversion.
        /// </summary>
        public string GetExtensionByActionAndConversion(TaskAction action, ConversionType conversion)
        {
            if (action == TaskAction.ExtractAudio)
                return OutputType.FromAudioFormat(AudioType).GetFileExtension();
            if (action == TaskAction.DownloadAndConvert && conversion != ConversionType.NoConversion)
                return OutputType.FromConversionType(conversion).GetFileExtension();
            return _info.m_extension;
        }
    }
}
