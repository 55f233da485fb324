/*
 * User control exposing a bindable Header1 string through a dependency property. Its constructor
 * makes SpeedLimitPanel visible once the XAML has loaded.
 */
namespace VideoDownloader.CustomControls
{
    using System.Windows;
	using System.Windows.Controls;
    using Dravoto.Themes;


    /// <summary>
	/// Interaction logic for CollapsePanel.xaml
	/// </summary>
    public partial class CollapsePanel : UserControl
	{
        public string Header1
        {
            get { return (string)GetValue(CollapsePanel.HeaderOne); }
            set { SetValue(CollapsePanel.HeaderOne, value); }
        }

 
        /// <summary>
        /// The registered name "Header1" matches the CLR wrapper, which XAML binding resolution
        /// relies on, even though the field is named HeaderOne.
        /// </summary>
        public static DependencyProperty HeaderOne =
            DependencyProperty.Register("Header1", typeof(string), typeof(CollapsePanel));

		public CollapsePanel()
		{
            this.InitializeComponent();

            this.SpeedLimitPanel.Visibility = System.Windows.Visibility.Visible;

        }
	}

}
