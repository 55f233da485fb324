using System.Collections.Generic;
using System.Linq;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// Estimates the size in bytes of the file a task writes, from the links' durations and the
    /// target bit rates.
    /// </summary>
    public class OutputSizeEstimator
    {
        private readonly IDictionary<ConversionType, int> _bitRates;

        /// <param name="bitRates">kbit/s per target; null takes ConversionArguments' table.</param>
        public OutputSizeEstimator(IDictionary<ConversionType, int> bitRates)
        {
            _bitRates = bitRates;
        }

        /// <summary>
        /// The extracted audio at ConversionArguments.ExtractAudioBitRate; an audio-only link of
        /// known size counts with its own size.
        /// </summary>
        public double AudioSize(Link[] links)
        {
            return links.Sum(link => !link.DownloadInfo.m_hasVideo && link.Size > 0
                                         ? link.Size
                                         : BytesAt(ConversionArguments.ExtractAudioBitRate, link));
        }

        /// <summary>
        /// Without conversion the links' own sizes, else their duration at the target's bit rate.
        /// </summary>
        public double VideoSize(Link[] links, ConversionType conversion)
        {
            if (conversion == ConversionType.NoConversion)
                return links.Sum(link => (double) link.Size);
            int bitRate = _bitRates != null ? _bitRates[conversion] : conversion.GetBitRate();
            return links.Sum(link => BytesAt(bitRate, link));
        }

        private static double BytesAt(int kbitPerSecond, Link link)
        {
            return link.Duration.TotalSeconds * kbitPerSecond * 1000 / 8;
        }
    }
}
