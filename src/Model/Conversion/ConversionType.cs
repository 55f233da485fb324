/*
 * Lists the conversion targets a task can produce. ConversionArguments keys its table by these
 * members, so each member needs an entry there, or GetFfmpegArguments and GetBitRate throw
 * KeyNotFoundException.
 */
namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// The target of a conversion; NoConversion keeps the downloaded file as it is.
    /// </summary>
    public enum ConversionType
    {
        /// <summary>
        /// This is the same resource key as AutoAction.Download, so "no conversion" is labelled as
        /// a plain download.
        /// </summary>
        [LocalizableDescription("LblDownload")]
        NoConversion,
        [LocalizableDescription("LblConvertToMP3")]
        MP3,
        [LocalizableDescription("LblConvertToAVI")]
        AVI,
        [LocalizableDescription("LblConvertToWMV")]
        WMV,
        [LocalizableDescription("LblConvertToMKV")]
        MKV,
        [LocalizableDescription("LblConvertTo3GP")]
        ThreeGP,
        [LocalizableDescription("LblConvertToApple")]
        Apple,
        [LocalizableDescription("LblConvertToAppleIPad")]
        AppleIPad,
        [LocalizableDescription("LblConvertToAndroid")]
        Android,
        [LocalizableDescription("LblConvertToPSP")]
        PSP
    }
}
