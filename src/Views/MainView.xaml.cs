/*
 * Code-behind for the main window, tying it to view models through the ViewModelMessage mediator
 * and to its own window events. Mediator messages set data contexts for the automation view and
 * limitations panel, bring the window forward, clear the task selection and close the
 * persistent-downloads drop-out. Moving, resizing or clicking outside that drop-out broadcasts
 * close messages. In normal state, resizing stores the size in ApplicationSettings. Closing runs
 * the view model's exit command.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common;
using Common.Mediator;
using VideoDownloader.CustomControls;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace VideoDownloader.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView
    {
        #region constructor
        public MainView()
        {
            InitializeComponent();

            // If the resource is missing, TryFindResource yields null, so the window gets no
            // explicit style rather than an exception.
            Style = (Style)TryFindResource("MainWindowStyle");
            
            DragDropManager<ITaskViewModel> dragDropManager = new DragDropManager<ITaskViewModel>(taskList);
            dragDropManager.ListBox = taskList;

            
            SubscribeToMediatorMessages();
            SubscribeToEvents();
            // SetHideMode reads UserSettings.HideToTray, and it runs again on every settings save
            // through Instance_SettingsSaved.
            SetHideMode();
            InitHowTo();

            Title = "SelneLix";
            Icon = BitmapFrame.Create(new Uri("pack://application:,,,/SelneLix;Component/youtube_converter.ico", UriKind.Absolute));
        }


        #endregion

        private void SubscribeToMediatorMessages()
        {
            Mediator<ViewModelMessage>.Instance.Register(ActivateWindow, ViewModelMessage.ActivateWindow);
            Mediator<ViewModelMessage>.Instance.Register(SetAutomationViewDataContext, ViewModelMessage.AutomationViewModelSubmitting);
            Mediator<ViewModelMessage>.Instance.Register(SetCollapsePanelDataContext, ViewModelMessage.LimitationsViewModelIsReady);
            Mediator<ViewModelMessage>.Instance.Register(ClosePersistentDwonloadsDropOut, ViewModelMessage.ClosePersistentDwonloadsDropOut);
            Mediator<ViewModelMessage>.Instance.Register(ClearSelection, ViewModelMessage.ClearSelection);
        }

        /// <summary>
        /// Clears only when the payload is non-null; TaskListPreviewMouseDown sends its sender as
        /// the payload.
        /// </summary>
        private void ClearSelection(object obj)
        {
            if (obj != null)
            {
                taskList.SelectedItems.Clear();
            }
        }

        private void SubscribeToEvents()
        {
            SizeChanged += MainView_SizeChanged;
            UserSettings.Instance.SettingsSaved += new SettingsSavedEventHandler(Instance_SettingsSaved);
            Loaded+= new RoutedEventHandler(MainView_Loaded);
            SizeChanged += new SizeChangedEventHandler(MainView_SizeChanged);
            LocationChanged += new EventHandler(MainView_LocationChanged);
            Activated += new EventHandler(MainView_Activated);
            PreviewMouseDown += new MouseButtonEventHandler(MainView_PreviewMouseDown);
        }

        public void InitHowTo()
        {
            // Resources are looked up in a folder beside the executing assembly, and the menu
            // items come back matched to the current UI culture name.
            string oldResources = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DravotoVideoDownloader\\Resources");
            var newHowToMenuItems = HowToDeserializer.HowToShow(Thread.CurrentThread.CurrentUICulture.Name,
                                                                DravotoAboutProgram.FYC, oldResources);
            foreach (var itemHowTo in newHowToMenuItems)
            {
                HowToMenu.Items.Add(itemHowTo);
            }

            // With no items for this culture the whole HowTo menu is hidden instead of left empty.
            if (newHowToMenuItems.Count == 0)
            {
                HowToMenu.Visibility = Visibility.Collapsed;
            }
        }



        /// <summary>
        /// The drop-outs are placed at points computed relative to this window, so moving the
        /// window closes both of them.
        /// </summary>
        private void MainView_LocationChanged(object sender, EventArgs e)
        {
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseAutomationDropOut, null);
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ClosePersistentDwonloadsDropOut, null);
        }

        #region message handlers

        private void SetAutomationViewDataContext(object automationViewModel)
        {
            // Payloads of any other type are ignored, leaving the current DataContext in place.
            if (automationViewModel is AutomationViewModel)
            {
                automationView.DataContext = automationViewModel;
            }
        }

        private void SetCollapsePanelDataContext(object collapsePanelViewModel)
        {
            if (collapsePanelViewModel is CollapsePanelViewModel)
            {
                LimitationsCollapsePanel.DataContext = collapsePanelViewModel;
            }
        }
       
        #endregion

        #region methods
        void MainView_Activated(object sender, EventArgs e)
        {
            TaskbarWindowTools.StopWindowFlashing(this);
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {            
            SmallScreenViewResizer();
        }

        private void SmallScreenViewResizer()
        {
            // Only the primary screen is checked, whatever monitor the window is on. Example: a
            // 1024x600 screen sets height and MinHeight to 550 and keeps the width, and a 1366x768
            // screen only raises MinHeight to 600.
            Rectangle scr = Screen.PrimaryScreen.Bounds;
            if (scr.Height <= 600) 
            {
                MinHeight = 550;
                Height = 550;
            }
            else if (scr.Height == 768)
            {
                MinHeight = 600;
            }
            
            if (scr.Width <= 800)
            {
                MinWidth = 800;
                Width = 800;
            }            
        }

        private void MainView_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseAutomationDropOut, null);
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ClosePersistentDwonloadsDropOut, null);
            // Only the normal-state size is stored, so a maximized or minimized size never
            // replaces it.
            if (WindowState == WindowState.Normal)
            {
                ApplicationSettings.Instance.MainViewSize = e.NewSize;
            }
        }

        private void ActivateWindow(object needToActivate)
        {
            // The payload is unboxed as bool, so a non-bool payload throws and false does nothing.
            if(!(bool)needToActivate) return;
            if (WindowState == WindowState.Minimized)
            {
                Restore();
            }
            Activate();
        }

        private void MainView_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // A click inside the drop-out leaves it open, and a click anywhere else in the window
            // closes it.
            if(!dropOutPersistentDownloadsInfo.IsMouseOver) Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ClosePersistentDwonloadsDropOut, null);
        }

        private void SetHideMode()
        {
            if (UserSettings.Instance.HideToTray)
            {
                this.EnableHideToTray();
            }
            else
            {
                this.DisableHideToTray();
            }
        }

        private void Instance_SettingsSaved(object sender, EventArgs e)
        {
            SetHideMode();
        }

        #endregion

        private void PersistentDownloadsCountClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link == null) return;
            FrameworkElement rootElement = null;
            // Walks up the logical tree from the hyperlink to the first FrameworkElement, since
            // TranslatePoint and ActualHeight need one.
            for (DependencyObject i = link.Parent; rootElement == null && i != null; i = LogicalTreeHelper.GetParent(i))
            {
                rootElement = i as FrameworkElement;
            }
            if (rootElement == null) return;
            Point leftTop = rootElement.TranslatePoint(new Point(), this);
            // The drop-out is anchored just below the element and 20 units in. Example: an element
            // at (100,40) with height 20 gives (120,60).
            Point dropOutPoint = new Point(leftTop.X + 20, leftTop.Y + rootElement.ActualHeight);
            dropOutPersistentDownloadsInfo.PlacementPoint = dropOutPoint;
            dropOutPersistentDownloadsInfo.IsShown = true;
        }

        private void ClosePersistentDwonloadsDropOut(object obj)
        {
            dropOutPersistentDownloadsInfo.IsShown = false;
        }

        private void HidePersistentDownloadsInfo(object sender, RoutedEventArgs e)
        {
            dropOutPersistentDownloadsInfo.IsShown = false;
        }

        private void btnRemoveHovered_Click(object sender, RoutedEventArgs e)
        {
            // The count is read when the click arrives, so the drop-out closes once the list holds
            // one item or none at that moment.
            if(lbPersistentDownloads.Items.Count <= 1) dropOutPersistentDownloadsInfo.IsShown = false;
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cast throws if DataContext is not a MainViewModel, and the closing event is
            // never cancelled here.
            MainViewModel model = (MainViewModel) DataContext;
            if (model.IsAlreadyInExitState) return;
            if (model.ExitCommand != null)
            {
                // Passes false to the exit command. The IsAlreadyInExitState check before it keeps
                // an exit already under way from starting it again.
                model.ExitCommand.Execute(false);                
            }
        }

        private void TaskListPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Broadcast through the mediator instead of clearing directly, so every registered
            // ClearSelection handler, including this window's, reacts.
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ClearSelection,sender);
        }
    }

 
}
