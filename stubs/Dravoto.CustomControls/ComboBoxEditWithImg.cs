// Replaces the maker's ComboBoxEditWithImg (Dravoto.CustomControls): an editable ComboBox with the
// default template (no image) whose Text and EditableText follow each other both ways, and which
// records in TextCangedManual that the user typed into it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
    public class ComboBoxEditWithImg : ComboBox
    {
        public static readonly DependencyProperty EditableTextProperty =
            DependencyProperty.Register("EditableText", typeof(string), typeof(ComboBoxEditWithImg),
                                        new PropertyMetadata(string.Empty, OnEditableTextChanged));

        static ComboBoxEditWithImg()
        {
            TextProperty.OverrideMetadata(typeof(ComboBoxEditWithImg), new FrameworkPropertyMetadata(OnTextChanged));
        }

        public ComboBoxEditWithImg()
        {
            IsEditable = true;
        }

        public string EditableText
        {
            get { return (string)GetValue(EditableTextProperty); }
            set { SetValue(EditableTextProperty, value); }
        }

        private bool _textCangedManual;

        /// <summary>
        /// Set when the user types or deletes text; the owner clears it once the edit is taken.
        /// </summary>
        public bool TextCangedManual
        {
            get { return _textCangedManual; }
            set
            {
                if (_textCangedManual == value) return;
                _textCangedManual = value;
                if (TextCangedManualChanged != null) TextCangedManualChanged(this, System.EventArgs.Empty);
            }
        }

        public event System.EventHandler TextCangedManualChanged;

        // SetCurrentValue keeps the binding that the owner puts on either property: a one-way
        // binding of EditableText survives the text the user types, a two-way one receives it.
        private static void OnEditableTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(TextProperty, e.NewValue);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetCurrentValue(EditableTextProperty, e.NewValue);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            TextCangedManual = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                TextCangedManual = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
