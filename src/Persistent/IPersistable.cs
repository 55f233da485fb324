using System;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// Denotes the ability of being saved to
    /// any persistent media.
    /// </summary>
    public interface IPersistable
    {
        /// <summary>
        /// Creates an object that is used in saving instead of the real one.
        /// </summary>
        IPersistentTask CreatePersistentTask(Int32 queuePosition);
    }
}
