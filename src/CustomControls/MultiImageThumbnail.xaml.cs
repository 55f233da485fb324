/*
 * Code-behind for the multi-image thumbnail control; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;


namespace VideoDownloader.CustomControls
{
public partial class MultiImageThumbnail : UserControl {

	#region Constructor -----------------------------------------------------------------------

	public MultiImageThumbnail() {
		InitializeComponent();
	}
	#endregion

}
}
