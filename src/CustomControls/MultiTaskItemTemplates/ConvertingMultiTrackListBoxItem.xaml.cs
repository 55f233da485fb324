/*
 * Code-behind for the converting multi-track list item template; it only initializes the control
 * defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;



namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
	/// <summary>
	/// Interaction logic for ConvertingMultiTrackListBoxItem.xaml
	/// </summary>
	public partial class ConvertingMultiTrackListBoxItem : UserControl
	{
		public ConvertingMultiTrackListBoxItem()
		{
			this.InitializeComponent();
		}
	}
}
