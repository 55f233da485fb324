/*
 * Base for a saved, serializable task: it holds the temp file names the task used and a Restore
 * hook that returns null here and is overridden to rebuild a view model; CreateSiteIcon is the
 * shared helper that builds the row's site icon.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Tasks;
using VideoDownloader.ViewModels;
using VideoDownloader.ViewModels.Converters;

namespace VideoDownloader.Persistent
{
	/// <summary>
	/// Describes persistent state of single task
	/// </summary>
	[System.Serializable]
	public class APersistentTask : IPersistentTask
	{
		public IEnumerable<string> TempFileNames { get; protected set; }
		public virtual PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel) { return null; }

		protected Brush CreateSiteIcon(string siteId, bool isAdult)
		{
			var source = new SiteIdToIconConverter().Convert(siteId, isAdult, null, null);
			var brush = new ImageSourceToBrushConverter().Convert(source, null, null, null) as Brush;
			var drawingBrush = brush as DrawingBrush;
			// Only a DrawingBrush is centered; any other brush is returned unchanged, as is null
			// when the converted result is not a Brush.
			if (drawingBrush != null) drawingBrush.AlignmentX = AlignmentX.Center;
			return brush;
		}
	}
}
