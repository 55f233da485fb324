/*
 * Code-behind for a playlist selection window that handles view-only behaviour. The output path
 * combo box shows OutputFile.DisplayFilePath read-only, switches to a two-way
 * OutputFileEditablePath binding while the user types, and returns to display mode when focus
 * leaves. Clicking a list item toggles the checkbox in its template, and dragging with the left
 * button held copies that value onto each item entered. Two sort menus each keep one of four items
 * checked, and wheel events are forwarded to the scroll element.
 */
using System.Linq;
using VideoDownloader.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VideoDownloader.ViewModels;
using Dravoto.CustomControls;
using System.Windows.Data;

namespace VideoDownloader.Views {
  public partial class PlaylistSelectView : NonRectWindow {
    /// <summary>
    /// Holds the value the last click gave a checkbox, which MouseEntered repeats during a drag;
    /// before any click, a drag checks items.
    /// </summary>
    private bool _state = true;
    /// <summary>
    /// Backing flag only; the IsOutputPathChangedManual setter also swaps the combo box binding, so
    /// set the property rather than this field.
    /// </summary>
    private bool _isOutputPathChangedManual;

    public PlaylistSelectView() {
      InitializeComponent();
      // TryFindResource gives null for a missing key, and the Style is then set to null.
      this.Style = (Style)TryFindResource("MyWindowStyle");
    }

    /// <summary>
    /// True binds the editable text two-way to OutputFileEditablePath and pushes each keystroke to
    /// the source; false rebinds it one-way to OutputFile.DisplayFilePath, so the typed text gives
    /// way to the model's path.
    /// </summary>
    public bool IsOutputPathChangedManual {
      get { return _isOutputPathChangedManual; }
      set {
        if (value) {
          _isOutputPathChangedManual = true;
          Binding binding = new Binding("OutputFileEditablePath") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
          cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty, binding);
        }
        else {
          _isOutputPathChangedManual = false;
          Binding binding = new Binding("OutputFile.DisplayFilePath") { Mode = BindingMode.OneWay };
          cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty, "");
          cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty, binding);
        }
      }
    }

    // для того чтобы для выбора второго рэдиобаттона было видно первый рэдиобаттон
    private void StackPanelMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
      fictionConvertRadio.Tag = "LikeMouseOver";
    }

    // для того чтобы для выбора второго рэдиобаттона было видно первый рэдиобаттон
    private void StackPanelMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
      fictionConvertRadio.Tag = string.Empty;
    }

    // для того чтобы для выбора второго рэдиобаттона было видно первый рэдиобаттон
    private void FictionConvertRadioMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
      convertRadio.Tag = "LikeMouseOver";
    }

    // для того чтобы для выбора второго рэдиобаттона было видно первый рэдиобаттон
    private void FictionConvertRadioMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
      convertRadio.Tag = string.Empty;
    }

    private void CmbOutputFileLostFocus(object sender, RoutedEventArgs e) {
      // Acts only while manual editing is on and the drop-down is closed, so picking from an open
      // list does not end the edit.
      if (!cmbOutputFile.IsDropDownOpen && IsOutputPathChangedManual) {
        // Once the control reports this change, CmbOutputFileTextCangedManualChanged copies the
        // flag into IsOutputPathChangedManual, restoring the display binding.
        cmbOutputFile.TextCangedManual = false;
        e.Handled = true;
      }
    }

    // Typing in the path box makes it edit OutputFileEditablePath until the edit ends.
    private void CmbOutputFileTextCangedManualChanged(object sender, System.EventArgs e) {
      IsOutputPathChangedManual = cmbOutputFile.TextCangedManual;
    }

    //Prevent from scrolling per line
    private void ScrollMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) {
      e.Handled = true;

      // A fresh event is needed because the original is marked handled; it keeps the device,
      // timestamp and Delta so the scroll element moves by its own step.
      var e2 = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);

      e2.RoutedEvent = UIElement.MouseWheelEvent;
      e2.Source = sender;

      // Raised on scroll with sender as Source, so handlers there see the wheel as coming from the
      // list.
      scroll.RaiseEvent(e2);
    }

    private void ListBoxItemClicked(object sender, RoutedEventArgs e) {
      ListBoxItem item = sender as ListBoxItem;
      if (item == null) { return; }

      CheckBox checkBox = item.Template.FindName("checkBox", item) as CheckBox;
      if (checkBox == null) { return; } //this will prevent to select a checkbox if the item is selected only and not checkbox
      // A null IsChecked is the indeterminate state, and the click then changes nothing.
      if (checkBox.IsChecked == null) { return; } //this will prevent to select a checkbox if the item is selected only and not checkbox

      Button button = item.Template.FindName("showInFolderButton", item) as Button;
      if ((button != null) ) {
        // A click on the show-in-folder button belongs to the button, so the checkbox stays as it
        // is.
        if (button.IsMouseOver) return;
      }
      // Example: clicking an unchecked item sets _state to true, and dragging on over three items
      // then checks all three, whatever they held.
      _state = !(checkBox.IsChecked.Value);
      checkBox.IsChecked = _state;
    }
    
    private void MouseEntered(object sender, System.Windows.Input.MouseEventArgs e){
      if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
        ListBoxItem item = sender as ListBoxItem;
        if (item == null) {  return; }

        CheckBox checkBox = item.Template.FindName("checkBox", item) as CheckBox;
        if (checkBox == null) {  return; }

        // Sets rather than toggles, so passing back over an item does not undo it.
        checkBox.IsChecked = _state;
      }
    }

    #region MENU bar first list events
    /// <summary>
    /// The four first-list sort items act as a radio group: each handler checks its own item and
    /// clears the other three.
    /// </summary>
    private void SortByDateFirstListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDate.IsChecked = true;
      SortByName.IsChecked = false;
      SortByDuration.IsChecked = false;
      SortByPopularity.IsChecked = false;
    }

    private void SortByNameFirstListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDate.IsChecked = false;
      SortByName.IsChecked = true;
      SortByDuration.IsChecked = false;
      SortByPopularity.IsChecked = false;
    }

    private void SortByDurationFirstListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDate.IsChecked = false;
      SortByName.IsChecked = false;
      SortByDuration.IsChecked = true;
      SortByPopularity.IsChecked = false;
    }

    private void SortByViewsFirstListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDate.IsChecked = false;
      SortByName.IsChecked = false;
      SortByDuration.IsChecked = false;
      SortByPopularity.IsChecked = true;
    }
    #endregion MENU bar first list events

    #region MENU bar second list events

    /// <summary>
    /// The same one-of-four rule applies to the second list's items, kept apart from the first
    /// list's group.
    /// </summary>
    private void SortByDateSecondListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDateSecond.IsChecked = true;
      SortByNameSecond.IsChecked = false;
      SortByDurationSecond.IsChecked = false;
      SortByPopularitySecond.IsChecked = false;
    }

    private void SortByNameSecondListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDateSecond.IsChecked = false;
      SortByNameSecond.IsChecked = true;
      SortByDurationSecond.IsChecked = false;
      SortByPopularitySecond.IsChecked = false;
    }

    private void SortByDurationSecondListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDateSecond.IsChecked = false;
      SortByNameSecond.IsChecked = false;
      SortByDurationSecond.IsChecked = true;
      SortByPopularitySecond.IsChecked = false;
    }

    private void SortByViewsSecondListMenuItemChecked(object sender, RoutedEventArgs e) {
      SortByDateSecond.IsChecked = false;
      SortByNameSecond.IsChecked = false;
      SortByDurationSecond.IsChecked = false;
      SortByPopularitySecond.IsChecked = true;
    }
    #endregion MENU bar second list events

    #region list mouse events

    private void list_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
      
    }

    private void list_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
    }
    #endregion

  }
}
