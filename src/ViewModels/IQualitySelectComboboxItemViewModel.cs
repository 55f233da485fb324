/*
 * A combo box item that exposes the playlist quality it stands for.
 */
using VideoDownloader.Model;

namespace VideoDownloader.ViewModels
{
    public interface IQualitySelectComboboxItemViewModel
    {
        PlaylistQuality Quality { get; }
    }
}
