/*
 * Picks the WPF data template for each list item by checking the item's runtime view-model type
 * against three templates that are set through properties.
 */
using System.Windows;
using System.Windows.Controls;
using VideoDownloader.ViewModels;

namespace VideoDownloader
{
    public class MainListboxItemTemplateSelector : DataTemplateSelector
    {

        #region Fields

        private DataTemplate _parsingTemplate;
        private DataTemplate _taskTemplate;
        private DataTemplate _multitaskTemplate;

        #endregion

        #region Properties

        public DataTemplate ParsingTemplate { get { return _parsingTemplate; } set { _parsingTemplate = value; } }

        public DataTemplate TaskTemplate { get { return _taskTemplate; } set { _taskTemplate = value; } }

        public DataTemplate MultiTaskTemplate { get { return _multitaskTemplate; } set { _multitaskTemplate = value; } }

        #endregion

        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container) 
        {
            // Type checks run in this order, so an object matching more than one check gets the
            // first template; any other item, including null, gets null.
            if (item is PlaylistViewModel) return _multitaskTemplate;
            else if (item is ParsingViewModel) return _parsingTemplate;
            else if (item is TaskViewModel) return _taskTemplate;
            else return null;
        }

        #endregion

    }
}
