/*
 * Code-behind for an account item with an edit drop-out anchored to its edit button. Through the
 * shared Mediator it closes its drop-out when an edit is confirmed or cancelled, and whenever
 * ShowEditAccount is broadcast. The button handler places the drop-out, broadcasts ShowEditAccount
 * so other items close theirs, then opens its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.Mediator;
using VideoDownloader.Tools;

namespace VideoDownloader.CustomControls.AccountItemTemplates {
    /// <summary>
    /// Interaction logic for AccountTemplate.xaml
    /// </summary>
    public partial class AccountTemplate : System.Windows.Controls.UserControl {
        

        public AccountTemplate() {
            InitializeComponent();

            Mediator<ViewModelMessage>.Instance.Register(this.EditAccountConfirmed, ViewModelMessage.CloseAddAccountDropOut);
                                                             
            Mediator<ViewModelMessage>.Instance.Register(this.EditAccountCancelled, ViewModelMessage.CancelAccountUpdate);
            Mediator<ViewModelMessage>.Instance.Register(this.CloseDropOut, ViewModelMessage.ShowEditAccount);

        }

        private void CloseDropOut(object obj) {
            this.editAccountDropOut.IsShown = false;
        }

        private void EditAccountCancelled(object obj) {
            CloseDropOut(null);
        }

        private void EditAccountConfirmed(object obj)
        {
            CloseDropOut(null);
        }
        
        /// <summary>
        /// Hides the drop-out and clears its CanClose flag.
        /// </summary>
        private void DropOutIsClosing(object sender) {
            // when closing drop-out by MouseLeftButtonDown outside, we have to undo this changes
            editAccountDropOut.CanClose = false;
            editAccountDropOut.IsShown = false;
        }

        private void EditAccountButtonClick(object sender, RoutedEventArgs e) {
            Window window = GetParentWindow();
            Point pt = btnEditAccount.TranslatePoint(new Point(), window);
            // Anchors the drop-out at the horizontal centre of the button, 6 pixels below its
            // vertical centre. A 20x20 button at (100,40) in the window gives (110,56).
            Point pt2 = new Point(pt.X + btnEditAccount.ActualWidth / 2, pt.Y + btnEditAccount.ActualHeight / 2 + 6);

            editAccountDropOut.PlacementPoint = pt2; // we should set PlacementPoint before notifying mediators

            // close other drop-outs
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ShowEditAccount, this);

            // Opening comes after the broadcast, so this control's own ShowEditAccount handler,
            // which closes the drop-out, cannot leave it hidden.
            editAccountDropOut.IsShown = true;
        }

        private Window GetParentWindow() {
            return Window.GetWindow(this);
        }
    }
}
