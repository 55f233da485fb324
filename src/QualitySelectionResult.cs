/*
 * Pairs a selection result with its cover bitmap so both travel as one value.
 */
using System.Drawing;
using VideoDownloader.Model;

namespace VideoDownloader
{
	public struct QualitySelectionResult
	{
		public AbstractSelectionResult Result;
		public Bitmap Cover;

		public QualitySelectionResult(AbstractSelectionResult result, Bitmap cover)
		{
			Result = result;
			Cover = cover;
		}
	}
}
