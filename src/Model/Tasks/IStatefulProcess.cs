/*
 * Exposes a settable State with an event for reporting state changes.
 */
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Tasks
{
    public interface IStatefulProcess
    {
        State State { get; set; }

        event StateChangedEventHandler StateChanged;
    }
}
