namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// SafePreview shows the stock preview image instead of the real cover.
    /// </summary>
    public enum CoverType
    {
        Default,
        SafePreview
    }
}
