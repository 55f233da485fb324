/*
 * Picks a list-box item style by item type. An AccountViewModel gets AccountStyle, except the
 * AccountViewModel.Empty instance, which gets SeparatorStyle. Any other item gets null, so no
 * style is chosen here.
 */
using System.Windows;
using System.Windows.Controls;
using VideoDownloader.ViewModels;

namespace VideoDownloader {
    public class AccountOptionsListBoxItemStyleSelector : StyleSelector {
        private Style accountStyle;
        public Style AccountStyle {
            get {
                return accountStyle;
            }
            set {
                accountStyle = value;
            }
        }

        private Style separatorStyle;
        public Style SeparatorStyle {
            get {
                return separatorStyle;
            }
            set {
                separatorStyle = value;
            }
        }

        public override Style SelectStyle(object item, DependencyObject container) {
            if (item is AccountViewModel) {
                AccountViewModel account = item as AccountViewModel;
                // Empty serves as a marker item and is tested with the type's == operator, so it
                // renders as a separator rather than an account row.
                if (account == AccountViewModel.Empty) {
                    return SeparatorStyle;
                }
                else
                    return AccountStyle;
            }            
            else
            return null;
        }

    }
}
