using System.Collections.Generic;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// The work behind a list item, as much of it as a persistent copy needs.
    /// </summary>
    public interface ITask
    {
        ITaskParameter Parameters { get; }

        ISubtaskInfo Info { get; }

        /// <summary>
        /// The stage the task is at; a restored task starts again at this stage.
        /// </summary>
        TaskAction CurrentAction { get; }

        IEnumerable<string> TempPaths { get; }
    }
}
