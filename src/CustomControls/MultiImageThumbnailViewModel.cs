/*
 * Picks up to four cover images and places them in a main slot and three corner slots for binding.
 * One constructor loads bitmaps from URLs through IThumbnailTools and skips failed loads, while
 * the other takes ready bitmaps. Both fill _thumbnails and fall back to a placeholder image when
 * nothing is available. SetThumbnails then chooses between a single-cover layout and a four-cover
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Common.ViewModels;
using VideoDownloader.Model;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Properties;


namespace VideoDownloader.CustomControls
{


public class MultiImageThumbnailViewModel : ViewModelBase {
	#region State

	/// <summary>
	/// Set only by the URL constructor and stays null when bitmaps are passed in directly.
	/// </summary>
	private readonly IThumbnailTools _tools;

	private List<System.Drawing.Bitmap> _thumbnails;
	private readonly IEnumerable<string> _coverUrlCollection;
	private readonly IEnumerable<System.Drawing.Bitmap> _coverCollection;

	private Bitmap _mainCover;
	private Bitmap _rightTopCover;
	private Bitmap _leftBottomCover;
	private Bitmap _rightBottomCover;
    private bool _isFourOrMoreVideos;

	#endregion

	#region Constructor -----------------------------------------------------------------------

	public MultiImageThumbnailViewModel(IEnumerable<string> covers, IThumbnailTools tools = null) {

		_coverUrlCollection = covers;
		_tools = tools ?? new ThumbnailTools();
		InitThumbnailsFromUrls();
		SetThumbnails();
	}

	public MultiImageThumbnailViewModel(IEnumerable<System.Drawing.Bitmap> covers) {
		_coverCollection = covers;
		InitThumbnails();
		SetThumbnails();
	}

	#endregion

	#region METHODS ----------------------------------------------------------------------------

	private void InitThumbnails()
	{
		// Takes the first four bitmaps as given; unlike the URL path, null entries are not
		// filtered out.
		_thumbnails = _coverCollection.Take(4).ToList();

		if (_thumbnails.Count == 0)
		{
			_thumbnails.Add(Resources.noImg);
		}
	}

	private System.Drawing.Bitmap LoadImage(string url)
	{
		return _tools.LoadImage(url, null, false, null);
	}


	private void InitThumbnailsFromUrls()
	{
		_thumbnails = new List<Bitmap>();

		// TakeWhile is evaluated lazily while the loop adds, so URLs stop being pulled once four
		// bitmaps have loaded. Failed loads return null, are dropped and do not count. With URLs
		// a, b (fails), c, d, e and f, the kept images are a, c, d and e, and f is never loaded.
		foreach (var bitmap in _coverUrlCollection.TakeWhile(url => _thumbnails.Count != 4).Select(LoadImage).Where(bitmap => bitmap != null))
		{
			_thumbnails.Add(bitmap);
		}

		if (_thumbnails.Count == 0)
		{
			_thumbnails.Add(Resources.noImg);
		}
	}



	private void SetThumbnails()
	{
		// With one to three images, only MainCover is set and the three corner properties stay
		// null; the placeholder case also ends up here.
		if (_thumbnails.Count < 4)
		{
			MainCover = _thumbnails[0];
			IsFourOrMoreVideos = false;
		}
		else
		{
			MainCover = _thumbnails[0];
			RightTopCover = _thumbnails[1];
			LeftBottomCover = _thumbnails[2];
			RightBottomCover = _thumbnails[3];
			IsFourOrMoreVideos = true;
		}
	}

    /// <summary>
    /// Lets the view switch between the single-cover layout and the four-cover layout.
    /// </summary>
    public bool IsFourOrMoreVideos
    {
        get
        {
            return  _isFourOrMoreVideos;
        }
        set
        {
            if (_isFourOrMoreVideos == value)
                return;

            _isFourOrMoreVideos = value;
            OnPropertyChanged("IsFourOrMoreVideos");
        }
    }

	public Bitmap MainCover
	{
		get
		{
			return _mainCover;
		}
		set
		{
			if (_mainCover == value)
				return;

			_mainCover = value;
			OnPropertyChanged("MainCover");
		}
	}

	public Bitmap RightTopCover
	{
		get
		{
			return _rightTopCover;
		}
		set
		{
			if (_rightTopCover == value)
				return;

			_rightTopCover = value;
			OnPropertyChanged("RightTopCover");
		}
	}

	public Bitmap LeftBottomCover
	{
		get
		{
			return _leftBottomCover;
		}
		set
		{
			if (_leftBottomCover == value)
				return;

			_leftBottomCover = value;
			OnPropertyChanged("LeftBottomCover");
		}
	}

	public Bitmap RightBottomCover
	{
		get
		{
			return _rightBottomCover;
		}
		set
		{
			if (_rightBottomCover == value)
				return;

			_rightBottomCover = value;
			OnPropertyChanged("RightBottomCover");
		}
	}

	#endregion

}
}
