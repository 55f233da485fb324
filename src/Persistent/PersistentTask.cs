/*
 * Snapshot of one download task: the constructor takes it from a live task and Restore rebuilds it
 * later. The constructor keeps the quality map, the task's info, current action, temp paths,
 * thumbnail path and queue slot. Restore turns the first quality entry back into task parameters
 * and wraps them in a PersistentDownloadInfoViewModel, whose task view model is built only when
 * its factory is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
	[Serializable]
	public class PersistentTask : APersistentTask
	{
		private readonly Dictionary<SingleVideoInfo, QualityInfo> _videoQualityInfos;
		private readonly ISubtaskInfo _info;
		private readonly int _queuePosition;
		private readonly string _thumbnailPath;
		private readonly TaskAction _currentAction;

		public override PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel)
		{
			QualityInfo qualityInfo;
			// The map must hold at least one entry, since First() throws on an empty one; only the
			// first key is used, and a missing info makes Restore return null.
			if (!_videoQualityInfos.TryGetValue(_videoQualityInfos.Keys.First(), out qualityInfo) || _info == null)
				return null;

			ITaskParameter taskParameters = FromVideoSelectionResult(new VideoSelectionResult(_videoQualityInfos.Keys.First(),
				new Link(qualityInfo, _info.Duration), _info.OutputName, _info.SelectedAction, _info.OutputType, _info.Duration,
				new PersistentParameters(_currentAction, TempFileNames), _info.NeedToExportToiTunes));
			// The lambda delays loading the thumbnail from disk until the task view model is
			// actually requested.
			Func<ITaskViewModel> createTaskViewModelFunc =
				() => new TaskViewModel(taskParameters, ThumbnailTools.LoadThumbnailFromDisk(_thumbnailPath));
			return new PersistentDownloadInfoViewModel(mainViewModel,
				CreateSiteIcon(taskParameters.Info.SiteID, taskParameters.Info.IsAdult),
				taskParameters.Info.Title, taskParameters.Info.Url, createTaskViewModelFunc, _queuePosition);
		}

		private TaskParameters FromVideoSelectionResult(VideoSelectionResult result)
		{
			// The realtime-extract choice comes from current application settings at restore time,
			// not from the saved state.
			return TaskParametersFactory.FromVideoSelectionResult(result,
				new TaskInfo(result, Common.ApplicationSettings.Instance.UseRealtimeExtractIfAvailable));
		}

		public PersistentTask(ITask videoTask, string thumbnailPath, int queuePosition)
		{
			_queuePosition = queuePosition;
			_videoQualityInfos = new Common.SerializableDictionary<SingleVideoInfo, QualityInfo>(videoTask.Parameters.VideoQualityInfoMap);
			_info = videoTask.Info;
			_currentAction = videoTask.CurrentAction;
			TempFileNames = videoTask.TempPaths;

			_thumbnailPath = thumbnailPath;
		}
	}
}
