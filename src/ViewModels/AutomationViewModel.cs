/*
 * Turns the automation settings into bindable lists of display strings and maps the user's picks
 * back to the AutoQuality and AutoAction enum values. Each enum is listed once in the constructor,
 * and that list drives both the combo-box items and the string-to-enum lookups. Folder choices
 * come from UserSettings and are refreshed through the view-model mediator.
 * SaveAutomationParameters writes the current picks back into UserSettings, and AutoParameters
 * hands the same picks to callers as one object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common;
using Common.Mediator;
using Common.ViewModels;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Settings;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    public class AutomationViewModel : ViewModelBase
    {
        private const int MaxSavedFoldersCount = 5;

        private AutoQuality _selectedQuality;
        private AutoAction _selectedAction;
        private string _selectedFolder;
        private bool _isAutomationEnabled;
        /// <summary>
        /// Every member of the enum, in declaration order. Both the display list and the
        /// description-to-value lookup read from this list.
        /// </summary>
        private readonly List<AutoQuality> _qualitiesEnumMembers;
        private readonly List<AutoAction> _actionEnumMembers; 

        #region Constructor

        /// <summary>
        /// The order of steps matters here. The enum lists must exist before InitQualities,
        /// InitActions and SetLastSelectedValues, because the Selected* setters look values up in
        /// them. OutputFolders must also be created before UpdateFolders fills it.
        /// </summary>
        public AutomationViewModel(bool isAutomationEnabled)
        {
            IsAutomationEnabled = isAutomationEnabled;
            _qualitiesEnumMembers = Enum.GetValues(typeof(AutoQuality)).Cast<AutoQuality>().ToList();
            _actionEnumMembers = Enum.GetValues(typeof(AutoAction)).Cast<AutoAction>().ToList();

            InitQualities();
            InitActions();

            OutputFolders = new ObservableCollection<string>();
            UpdateFolders();

            // After this registration, each AutomationFoldersUpdateRequested message runs
            // UpdateOutputFolders.
            Mediator<ViewModelMessage>.Instance.Register(UpdateOutputFolders, ViewModelMessage.AutomationFoldersUpdateRequested);
            
            SetLastSelectedValues();
        }

        #endregion

        /// <summary>
        /// The folder list is rebuilt only while automation is off, so incoming messages leave the
        /// list alone while automation is enabled.
        /// </summary>
        private void UpdateOutputFolders(object obj)
        {
            if (!IsAutomationEnabled)
                UpdateFolders();
        }

        /// <summary>
        /// The saved enum values are turned back into their descriptions and passed through the
        /// string setters, so they match the strings the view shows.
        /// </summary>
        private void SetLastSelectedValues()
        {
            SelectedAction = UserSettings.Instance.AutomationAction.GetDescription();
            SelectedQuality = UserSettings.Instance.AutomationQuality.GetDescription();
        }

        /// <summary>
        /// Finds the first member whose description equals value. If nothing matches,
        /// FirstOrDefault returns default(AutoQuality), which is the enum's zero value.
        /// </summary>
        private AutoQuality GetAutoQualityByString(string value)
        {
            return _qualitiesEnumMembers.Where(qualityEnumMember => qualityEnumMember.GetDescription() == value).FirstOrDefault();
        }

        private AutoAction GetAutoActionByString(string value)
        {
            return _actionEnumMembers.Where(actionEnumMember => actionEnumMember.GetDescription() == value).FirstOrDefault();
        }

        #region properties

        public ObservableCollection<string> Qualities { get; set; }

        public ObservableCollection<string> AutoActions { get; set; }

        public ObservableCollection<string> OutputFolders { get; set; }

        /// <summary>
        /// The view binds to descriptions, while the field holds the enum. An unknown string falls
        /// back to the lookup's default value.
        /// </summary>
        public string SelectedQuality
        {
            get { return _selectedQuality.GetDescription(); } 
            set
            {
                if (_selectedQuality.GetDescription() == value) return;
                _selectedQuality = GetAutoQualityByString(value);
                OnPropertyChanged("SelectedQuality");
            }
        }

        public string SelectedAction
        {
            get { return _selectedAction.GetDescription(); }
            set
            {
                if (_selectedAction.GetDescription() == value) return;
                _selectedAction = GetAutoActionByString(value);
                OnPropertyChanged("SelectedAction");
            }
        }

        public string SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                if (_selectedFolder == value) return;
                _selectedFolder = value;
                OnPropertyChanged("SelectedFolder");
            }
        }

        public bool IsAutomationEnabled
        {
            get { return _isAutomationEnabled; }
            set
            {
                _isAutomationEnabled = value;
                OnPropertyChanged("IsAutomationEnabled");
            }
        }

        /// <summary>
        /// Builds a new object from the current fields on every read, so callers get a snapshot
        /// rather than a live view.
        /// </summary>
        public AutomationParameters AutoParameters
        {
            get { return new AutomationParameters(_selectedAction, _selectedQuality, _selectedFolder); }
        }

        #endregion

        /// <summary>
        /// The list is rebuilt as the saved folders followed by one DravotoCommon.SSAudioBrowseDots
        /// entry at the end. Then the saved automation folder is selected again.
        /// </summary>
        private void UpdateFolders()
        {
            OutputFolders.Clear();
            foreach (var folder in UserSettings.Instance.LastSelectedFolders)
            {
                OutputFolders.Add(folder);
            }
            OutputFolders.Add(DravotoCommon.SSAudioBrowseDots);

            SelectedFolder = UserSettings.Instance.AutomationOutputFolder;
        }

        private void InitActions()
        {
            AutoActions = new ObservableCollection<string>();
            foreach (AutoAction actionEnumMember in _actionEnumMembers)
            {
                AutoActions.Add(actionEnumMember.GetDescription());
            }
        }

        private void InitQualities()
        {
            Qualities = new ObservableCollection<string>();
            foreach (var qualityEnumMember in _qualitiesEnumMembers)
            {
                Qualities.Add(qualityEnumMember.GetDescription());
            }
        }

        /// <summary>
        /// Quality and action are saved by turning their descriptions back into enum values. The
        /// folder list is saved in full and then the DravotoCommon.SSAudioBrowseDots entry is
        /// removed, so UpdateFolders does not add a second copy the next time it loads.
        /// </summary>
        public void SaveAutomationParameters()
        {
            UserSettings.Instance.AutomationAction = GetAutoActionByString(SelectedAction);
            UserSettings.Instance.AutomationQuality = GetAutoQualityByString(SelectedQuality);
            UserSettings.Instance.AutomationOutputFolder = SelectedFolder;
            UserSettings.Instance.LastSelectedFolders.Clear();
            UserSettings.Instance.LastSelectedFolders.AddRange(OutputFolders);
            UserSettings.Instance.LastSelectedFolders.Remove(DravotoCommon.SSAudioBrowseDots);
        }

    }
}
