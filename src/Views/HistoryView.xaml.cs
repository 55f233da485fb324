using System.Windows.Controls;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The history page of the main window; MainView binds its DataContext to the
    /// HistoryViewModel.
    /// </summary>
    public partial class HistoryView : UserControl
    {
        public HistoryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list's multiple selection is mirrored into CurrentHistoryItems, which the remove
        /// command works on and the play and folder commands count.
        /// </summary>
        private void HistoryListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = (HistoryViewModel)DataContext;
            foreach (HistoryItemViewModel item in e.RemovedItems)
            {
                viewModel.CurrentHistoryItems.Remove(item);
            }
            foreach (HistoryItemViewModel item in e.AddedItems)
            {
                viewModel.CurrentHistoryItems.Add(item);
            }
        }
    }
}
