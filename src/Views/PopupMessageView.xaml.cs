/*
 * Popup message view that loads its markup and applies the PopupMessageStyle resource, or a null
 * style when that key is missing.
 */
using System.Windows;
using System.Windows.Controls;
using Dravoto.CustomControls;
using VideoDownloader.ViewModels;
using System.Windows.Media.Animation;
using VideoDownloader.Model;

namespace VideoDownloader.Views {
  public partial class PopupMessageView : PopupMessage {
    public PopupMessageView() {
      InitializeComponent();
      this.Style = this.TryFindResource("PopupMessageStyle") as Style;
    }
  }
}
