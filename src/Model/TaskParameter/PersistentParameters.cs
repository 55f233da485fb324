using System;
using System.Collections.Generic;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// Where a task restored after a restart picks up: the action it was at and the temp files it
    /// had written. NotPersistent marks a fresh task.
    /// </summary>
    [Serializable]
    public class PersistentParameters
    {
        public static readonly PersistentParameters NotPersistent = new PersistentParameters();

        private readonly List<string> _tempFileNames;

        private PersistentParameters()
        {
            Action = TaskAction.Download;
            _tempFileNames = new List<string>();
        }

        public PersistentParameters(TaskAction action, IEnumerable<string> tempFileNames)
        {
            Action = action;
            _tempFileNames = new List<string>(tempFileNames);
            IsPersistent = true;
        }

        public TaskAction Action { get; private set; }

        public IEnumerable<string> TempFileNames
        {
            get { return _tempFileNames; }
        }

        public bool IsPersistent { get; private set; }
    }
}
