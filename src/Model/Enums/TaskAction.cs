namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// What a task does with a video. Download, ExtractAudio and DownloadAndConvert are the
    /// dialog's choices; Convert and Extract name the stage a stopped task resumes at.
    /// </summary>
    public enum TaskAction
    {
        Download,
        ExtractAudio,
        DownloadAndConvert,
        Convert,
        Extract,
        SaveAdaptiveAudio
    }
}
