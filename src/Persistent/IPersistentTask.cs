using System;
using System.Collections.Generic;
using System.Linq;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// A proxy type for the downloading task. It serves to build <see cref="PersistentDownloadInfoViewModel"/>
    /// objects and restore <see cref="VideoDownloader.ViewModels.TaskViewModelsCollection"/> from them.
    /// </summary>
    public interface IPersistentTask
    {
        /// <summary>
        /// Disassembles the <see cref="IPersistentTask"/> instance and
        /// polymorphically restores the <see cref="TaskViewModelsCollection"/> with it.
        /// </summary>
        PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel);
        /// <summary>
        /// Names of temporary files the task had created, kept so a restored task can reuse or
        /// remove them.
        /// </summary>
        IEnumerable<String> TempFileNames { get; }
    }
}
