// Replaces the maker's DropOut (Dravoto.CustomControls): a ContentControl whose content shows in
// a Popup (template in Themes/Generic.xaml) placed at PlacementPoint in its window's coordinates;
// a mouse press in the window outside the content raises IsClosing and, while CanClose, hides it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Dravoto.CustomControls
{
    public delegate void DropOutIsClosingEventHandler(object sender);

    public class DropOut : ContentControl
    {
        public static readonly DependencyProperty IsShownProperty =
            DependencyProperty.Register("IsShown", typeof(bool), typeof(DropOut), new PropertyMetadata(false, OnIsShownChanged));

        private Popup _popup;
        private Window _window;

        static DropOut()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropOut), new FrameworkPropertyMetadata(typeof(DropOut)));
        }

        public DropOut()
        {
            CanClose = true;
        }

        public event DropOutIsClosingEventHandler IsClosing;

        public bool IsShown
        {
            get { return (bool)GetValue(IsShownProperty); }
            set { SetValue(IsShownProperty, value); }
        }

        /// <summary>
        /// Top-left corner of the shown content, in the coordinates of the containing window.
        /// </summary>
        public Point PlacementPoint { get; set; }

        /// <summary>
        /// When true, a press outside the content hides it after IsClosing is raised.
        /// </summary>
        public bool CanClose { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = (Popup)GetTemplateChild("PART_Popup");
        }

        private static void OnIsShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DropOut)d).SetShown((bool)e.NewValue);
        }

        private void SetShown(bool shown)
        {
            ApplyTemplate();
            if (shown)
            {
                _window = Window.GetWindow(this);
                _popup.PlacementTarget = _window;
                _popup.HorizontalOffset = PlacementPoint.X;
                _popup.VerticalOffset = PlacementPoint.Y;
                _window.PreviewMouseDown += WindowPreviewMouseDown;
            }
            else if (_window != null)
            {
                _window.PreviewMouseDown -= WindowPreviewMouseDown;
                _window = null;
            }
            _popup.IsOpen = shown;
        }

        private void WindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses inside the popup reach the window too; IsMouseOver tells them apart.
            if (IsMouseOver) return;
            if (IsClosing != null)
            {
                IsClosing(this);
            }
            if (CanClose)
            {
                IsShown = false;
            }
        }
    }
}
