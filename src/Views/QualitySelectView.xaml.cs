/*
 * Code-behind for the quality selection window, centred on the output path box. While the box's
 * TextCangedManual flag is on, its text is bound two-way to OutputFileEditablePath. Otherwise it
 * shows OutputFile.DisplayFilePath one-way. Losing focus or clicking outside the box ends manual
 * editing, Escape closes the window, and hover state is copied onto radio buttons through their
 * Tag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using Dravoto.CustomControls;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    public partial class QualitySelectView
    {
        /// <summary>
        /// Backing flag for IsOutputPathChangedManual. Set it through that property so the binding
        /// is swapped along with it.
        /// </summary>
        bool _isOutputPathChangedManual;

        public bool IsOutputPathChangedManual
        {
            get { return _isOutputPathChangedManual; }
            set
            {
                // The PropertyChanged trigger pushes each typed character to
                // OutputFileEditablePath instead of waiting for focus loss.
                if (value)
                {
                    _isOutputPathChangedManual = true;
                    Binding binding = new Binding("OutputFileEditablePath");
                    binding.Mode = BindingMode.TwoWay;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty, binding);                        
                }
                else
                {
                    _isOutputPathChangedManual = false;
                    // Outside manual mode the text only displays OutputFile.DisplayFilePath, and
                    // edits are not written back.
                    Binding binding = new Binding("OutputFile.DisplayFilePath");
                    binding.Mode = BindingMode.OneWay;
                    cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty, "");
                    cmbOutputFile.SetBinding(ComboBoxEditWithImg.EditableTextProperty,
                                             binding);
                }
            }
        }

        public bool NeedToExportToiTunes
        {
            get
            {
                // Requires a QualitySelectViewModel DataContext; with any other, the as cast gives
                // null and this access throws.
                return
                    ((this.DataContext as
                      QualitySelectViewModel)).NeedToExportToiTunes;
            }
        }

        private void QualitySelectView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void QualitySelectKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                qualitySelect.AnimatedClose();
            }
        }

        /// <summary>
        /// Hovering this element marks convertRadio with the LikeMouseOver tag, and leaving resets
        /// the tag to String.Empty.
        /// </summary>
        private void FictionConvertRadioMouseEnter(object sender, MouseEventArgs e)
        {
            convertRadio.Tag = "LikeMouseOver";
        }

        private void FictionConvertRadioMouseLeave(object sender, MouseEventArgs e)
        {
            convertRadio.Tag = String.Empty;
        }

        private void FictionExtractRadioMouseEnter(object sender, MouseEventArgs e)
        {
            extractRadio.Tag = "LikeMouseOver";
        }

        private void FictionExtractRadioMouseLeave(object sender, MouseEventArgs e)
        {
            extractRadio.Tag = String.Empty;
        }

        public QualitySelectView()
        {
            InitializeComponent();
            // TryFindResource returns null when the style is missing, which leaves Style null
            // rather than throwing.
            Style = (Style)TryFindResource("MyWindowStyle");
            Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/SelneLix;Component/youtube_converter.ico", UriKind.Absolute));
            Loaded += QualitySelectView_Loaded;
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Works the other way round: hovering the panel tags fictionConvertRadio.
            fictionConvertRadio.Tag = "LikeMouseOver";
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            fictionConvertRadio.Tag = String.Empty;
        }

        public Window WindowToClose { get; set; }

        private void cmbOutputFile_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss is ignored while the drop-down is open; otherwise manual editing ends and
            // the event is marked handled.
            if (!cmbOutputFile.IsDropDownOpen && IsOutputPathChangedManual)
            {
                cmbOutputFile.TextCangedManual = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Typing in the path box makes it edit OutputFileEditablePath until the edit ends.
        /// </summary>
        private void cmbOutputFile_TextCangedManualChanged(object sender, EventArgs e)
        {
            // The setter rebinds on every assignment, even when the value is unchanged.
            IsOutputPathChangedManual = cmbOutputFile.TextCangedManual;
        }

        private void qualitySelect_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click outside the box during a manual edit moves focus to lblFocus, which takes
            // focus away from the box.
            if (!cmbOutputFile.IsMouseOver && cmbOutputFile.TextCangedManual)
            {
                lblFocus.Focus();
            }
        }
    }
}
