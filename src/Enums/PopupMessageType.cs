/*
 * Kinds of popup message; each is tied through its LocalizableDescription attribute to a
 * localization key for its header text.
 */
using VideoDownloader.Model;

namespace VideoDownloader.Enums
{
    public enum PopupMessageType
    {
        [LocalizableDescription("PopupHeaderDownloadCompleted")]
        TaskCompleted,
        [LocalizableDescription("PopupHeaderDownloadError")]
        DownloadError,
        [LocalizableDescription("PopupHeaderConversionError")]
        ConversionError,
        [LocalizableDescription("PopupHeaderAllDownloadsCompleted")]
        AllCompleted
    }
}
