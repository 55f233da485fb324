namespace VideoDownloader.Model.Automation
{
    /// <summary>
    /// What a one-click download does with the video.
    /// </summary>
    public enum AutoAction
    {
        [LocalizableDescription("LblDownload")]
        Download,
        [LocalizableDescription("LblExtractAudio")]
        ExtractAudio,
        [LocalizableDescription("LblConvertToMP3")]
        ConvertToMP3
    }
}
