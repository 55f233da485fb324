using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Mediator;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;
using Forms = System.Windows.Forms;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The one-click button of the main window; its drop-out edits the AutomationViewModel that
    /// MainView sets as DataContext.
    /// </summary>
    public partial class AutomationView : UserControl
    {
        public AutomationView()
        {
            InitializeComponent();
            Mediator<ViewModelMessage>.Instance.Register(CloseDropOut, ViewModelMessage.CloseAutomationDropOut);
        }

        private AutomationViewModel ViewModel
        {
            get { return (AutomationViewModel)DataContext; }
        }

        private void CloseDropOut(object obj)
        {
            automationDropOut.IsShown = false;
            btnAutomation.IsChecked = false;
        }

        /// <summary>
        /// A press outside the drop-out hides it. A press on the button itself is left to the
        /// button's click, which would otherwise open it again.
        /// </summary>
        private void DropOutIsClosing(object sender)
        {
            if (!btnAutomation.IsMouseOver)
            {
                btnAutomation.IsChecked = false;
            }
        }

        private void AutomationButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnAutomation.IsChecked != true)
            {
                CloseDropOut(null);
                return;
            }
            Window window = Window.GetWindow(this);
            Point pt = btnAutomation.TranslatePoint(new Point(), window);
            // Placed under the button centre, in window coordinates.
            automationDropOut.PlacementPoint = new Point(pt.X + btnAutomation.ActualWidth / 2, pt.Y + btnAutomation.ActualHeight);
            automationDropOut.IsShown = true;
        }

        /// <summary>
        /// Choosing the browse entry (always last) asks for a folder, which goes in just before
        /// that entry; cancelling the dialog goes back to the folder chosen before.
        /// </summary>
        private void FoldersSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((string)cmbFolders.SelectedItem != DravotoCommon.SSAudioBrowseDots) return;
            var viewModel = ViewModel;
            string previous = e.RemovedItems.Count > 0 ? (string)e.RemovedItems[0] : null;
            // Run after the combo box has finished its own selection change.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                string folder = previous;
                using (var dialog = new Forms.FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == Forms.DialogResult.OK)
                    {
                        folder = dialog.SelectedPath;
                        if (!viewModel.OutputFolders.Contains(folder))
                        {
                            viewModel.OutputFolders.Insert(viewModel.OutputFolders.Count - 1, folder);
                        }
                    }
                }
                viewModel.SelectedFolder = folder;
            }));
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            var viewModel = ViewModel;
            viewModel.SaveAutomationParameters();
            UserSettings.Instance.IsAutomationEnabled = viewModel.IsAutomationEnabled;
            UserSettings.Instance.SaveToRegistry();
            CloseDropOut(null);
        }
    }
}
