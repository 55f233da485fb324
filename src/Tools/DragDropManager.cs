/*
 * Reorders ListBox items by dragging one onto another. Mouse-down records the start point and the
 * item under the pointer. A move with the left button held past the system drag distance starts a
 * Move drag of that item. Drop finds the item under the drop point and moves the dragged item to
 * that item's index. The three handlers share _draggedItem, which is cleared once DoDragDrop
 * returns.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoDownloader.Tools
{
    /// <summary>
    /// Lets the user drag an item of type T to another place in a ListBox; the item is moved in
    /// the ItemsSource when that is an ObservableCollection of T or of object.
    /// </summary>
    public class DragDropManager<T> where T : class
    {
        private ListBox _listBox;
        private Point _startPoint;
        private T _draggedItem;

        public DragDropManager(ListBox listBox)
        {
            ListBox = listBox;
        }

        public ListBox ListBox
        {
            get { return _listBox; }
            set
            {
                // Assigning the same list box again does nothing, so its handlers are never
                // attached twice.
                if (ReferenceEquals(_listBox, value)) return;
                if (_listBox != null)
                {
                    _listBox.PreviewMouseLeftButtonDown -= OnMouseDown;
                    _listBox.PreviewMouseMove -= OnMouseMove;
                    _listBox.Drop -= OnDrop;
                }
                _listBox = value;
                if (_listBox != null)
                {
                    // Drop is only raised on elements that allow dropping. Replacing the list box
                    // leaves AllowDrop set on the old one.
                    _listBox.AllowDrop = true;
                    _listBox.PreviewMouseLeftButtonDown += OnMouseDown;
                    _listBox.PreviewMouseMove += OnMouseMove;
                    _listBox.Drop += OnDrop;
                }
            }
        }

        private T ItemAt(DependencyObject element)
        {
            var container = _listBox.ContainerFromElement(element) as ListBoxItem;
            // ContainerFromElement walks up from the clicked element to its ListBoxItem. A click
            // outside any item, or on an item that is not a T, gives null, and then no drag
            // starts.
            return container == null ? null : _listBox.ItemContainerGenerator.ItemFromContainer(container) as T;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(_listBox);
            _draggedItem = ItemAt(e.OriginalSource as DependencyObject);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_draggedItem == null || e.LeftButton != MouseButtonState.Pressed) return;
            Vector moved = e.GetPosition(_listBox) - _startPoint;
            // The drag only starts after the pointer leaves the system's minimum drag distance on
            // at least one axis, so a plain click still selects.
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            // DoDragDrop returns after the drop, so OnDrop still sees the dragged item.
            DragDrop.DoDragDrop(_listBox, _draggedItem, DragDropEffects.Move);
            _draggedItem = null;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            T item = _draggedItem;
            T target = ItemAt(e.OriginalSource as DependencyObject);
            // Dropping outside an item, or on the dragged item itself, changes nothing.
            if (item == null || target == null || ReferenceEquals(item, target)) return;
            var typed = _listBox.ItemsSource as ObservableCollection<T>;
            if (typed != null)
            {
                // Move takes the item out, then inserts it at the target's old index. With
                // A,B,C,D, dropping A on C gives Move(0,2) and B,C,A,D, so A lands after C.
                // Dropping D on B gives Move(3,1) and A,D,B,C, so D lands before B.
                typed.Move(typed.IndexOf(item), typed.IndexOf(target));
                return;
            }
            // Any other ItemsSource type is left unchanged.
            var objects = _listBox.ItemsSource as ObservableCollection<object>;
            if (objects != null)
                objects.Move(objects.IndexOf(item), objects.IndexOf(target));
        }
    }
}
