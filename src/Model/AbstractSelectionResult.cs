using System;

namespace VideoDownloader.Model
{
    /// <summary>
    /// What a selection dialog hands back: one video or a playlist with the chosen options.
    /// </summary>
    [Serializable]
    public abstract class AbstractSelectionResult
    {
    }
}
