/*
 * Code-behind for a finished multi-track list item. It clears its subtask selection when the
 * mediator sends a clear request, and on a left double-click it runs the command bound to
 * openFolderLink.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Mediator;
using VideoDownloader.Tools;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
	/// <summary>
	/// Interaction logic for MultiTrackListBoxItemFinished.xaml
	/// </summary>
	public partial class MultiTrackListBoxItemFinished : UserControl
	{
		public MultiTrackListBoxItemFinished()
		{
		    InitializeComponent();
            // Registration happens per instance, so each item that is created subscribes to the
            // ClearFinishedItemsSelection message.
            Mediator<ViewModelMessage>.Instance.Register(ClearSelection, ViewModelMessage.ClearFinishedItemsSelection);
		}

        private void ClearSelection(object obj)
        {
            // A null payload leaves the selection unchanged; any non-null object clears it.
            if (obj != null)
            {
                subtaskListbox.SelectedItems.Clear();
            }
        }

		private void UserControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Double-clicks outside gridForMouseDoubleClick are ignored, as are buttons other than
			// left. The command is checked for null and CanExecute, then invoked with a null
			// parameter.
			if (gridForMouseDoubleClick.IsMouseOver)
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					if ((openFolderLink).Command != null)
					{
						if (openFolderLink.Command.CanExecute(null))
						{
							openFolderLink.Command.Execute(null);
						}
					}
				}
			}
		}
	}
}
