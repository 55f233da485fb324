namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// Container of a downloaded video, read from its file extension.
    /// </summary>
    public enum VideoFormat
    {
        Unknown,
        FLV,
        MP4,
        WebM,
        ThreeGP
    }

    /// <summary>
    /// Format of an extracted audio track. Extraction always encodes MP3
    /// (ConversionArguments.ExtractAudio).
    /// </summary>
    public enum AudioFormat
    {
        MP3
    }
}
