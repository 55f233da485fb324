using System;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Subtasks
{
    /// <summary>
    /// What a task was asked to make; kept by the persistent copy to rebuild the task.
    /// </summary>
    public interface ISubtaskInfo
    {
        TimeSpan Duration { get; }

        /// <summary>
        /// The output path chosen for the file.
        /// </summary>
        string OutputName { get; }

        TaskAction SelectedAction { get; }

        OutputType OutputType { get; }

        bool NeedToExportToiTunes { get; }
    }
}
