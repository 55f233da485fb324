using System;
using System.Linq;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// Defines a collection of instances that can add/remove
    /// sources. The operations are performed upon retrieved data.
    /// </summary>
    public interface IPersistentInfoCollection
    {
        /// <summary>
        /// Removes <see cref="PersistentDownloadInfoViewModel"/> from <see cref="VideoDownloader.ViewModels.TaskViewModelsCollection"/> object.
        /// </summary>
        void Remove(PersistentDownloadInfoViewModel infoViewModel);
        /// <summary>
        /// Appends (<see cref="PersistentDownloadInfoViewModel"/>) to <see cref="VideoDownloader.ViewModels.TaskViewModelsCollection"/> object.
        /// </summary>
        void Add(PersistentDownloadInfoViewModel infoViewModel);
        /// <summary>
        /// Places a restored entry at a given index, for example its saved queue position, instead
        /// of appending it.
        /// </summary>
        void Insert(Int32 position, PersistentDownloadInfoViewModel infoViewModel);
    }
}
