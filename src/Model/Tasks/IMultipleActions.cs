/*
 * Exposes a settable current action and an event for action changes.
 */
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Tasks
{
    public interface IMultipleActions
    {
        TaskAction CurrentAction { get; set; }

        event ActionChangedEventHandler ActionChanged;
    }
}
