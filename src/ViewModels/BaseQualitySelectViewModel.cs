/*
 * Backs an abstract window where the user chooses whether to only download, extract audio, or
 * download and convert, which conversion to use, and where to save the result. Derived classes
 * supply sizes, brushes, file extensions and the download itself through the abstract and virtual
 * members. This base keeps the three action flags, the selected conversion, the list of candidate
 * output paths and the current output file in step. The export-to-iTunes checkbox state is stored
 * per conversion in the injected settings. Folder history, action and conversion are written back
 * through the UserSettings singleton. SetOutputName must run before InitializeOutputFiles, which
 * reads the stored name.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Common;
using Common.Mediator;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using NLog;
using System.Windows.Media;
using Common.Tools;

namespace VideoDownloader.ViewModels
{
    public abstract class BaseQualitySelectViewModel : ViewModelBase
    {
        private ICommand _chooseFolder;
        private ObservableCollection<string> _conversionValues;
        private ObservableCollection<OutputPathViewModel> _outputFiles;
        private Brush _convertFileSizeBrush;
        private bool _convertOption;
        private ICommand _downloadCommand;
        private double _estimatedVideoSize;
        private bool _exportToiTunesVisibility;
        private bool _needToExportToiTunes;
        private bool _onlyDownloadOption;
        /// <summary>
        /// Base output name without extension; set by SetOutputName and overwritten when a single
        /// file is picked through the save dialog.
        /// </summary>
        private string _outName;
        private string _title;
        private OutputPathViewModel _outputFile;
        /// <summary>
        /// -1 means no list entry is selected. OutputFile writes this field directly rather than
        /// through OutputFileIndex, whose setter would replace OutputFile with the list entry.
        /// </summary>
        private int _outputFileIndex;
        private ConversionType _selectedConversion;
        private TaskAction _selectedAction;
        private ICommand _updateNames;
        private double _availableFreeSpace;
        /// <summary>
        /// Set by derived classes before they close the window themselves, so
        /// BeforeViewClosedExecute does not ask the view to close a second time.
        /// </summary>
        private bool _isViewClosedByRequest;
        private ICommand _beforeViewClosed;
        private bool _extractAudioOption;
        private ICommand _requestClose;
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        protected readonly IUserSettings _settings;
        
        public abstract bool IsSingleVideo();
        protected abstract void UpdateEstimatedVideoSize();
        protected abstract void FillSizes();
        protected abstract void UpdateBrushes();
        protected abstract void DownloadExecute();
        protected abstract bool DownloadCanExecute();
        /// <summary>
        /// When this returns true, UpdateNamesExecute leaves all names untouched.
        /// </summary>
        protected abstract bool IsNothingSelect();
        /// <summary>
        /// Runs from the OutputFile setter after every change of output.
        /// </summary>
        protected abstract void UpdateCollection();


        /// <summary>
        /// The conversion list is filled once here and never rebuilt.
        /// </summary>
        protected BaseQualitySelectViewModel(IUserSettings settings)
        {
            _settings = settings;
            SetConversionValues();
        }

        /// <summary>
        /// The setter raises notifications even when the value is unchanged. Turning the option off
        /// clears the export checkbox, and that setter also writes false into the saved
        /// per-conversion state.
        /// </summary>
        public bool ExtractAudioOption
        {
            get { return _extractAudioOption; }
            set
            {
                _extractAudioOption = value;
                if (_extractAudioOption)
                {
                    SelectedAction = TaskAction.ExtractAudio;
                    UpdateExtension();
                }
                else
                {
                    NeedToExportToiTunes = false;
                }
                UpdateBrushes();
                OnPropertyChanged("ActionButtonText");
                OnPropertyChanged("ExtractAudioOption");
            }
        }

        public ObservableCollection<OutputPathViewModel> OutputFiles
        {
            get { return _outputFiles; }
            private set { _outputFiles = value; }
        }

        protected ConversionType SelectedConversionType
        {
            get { return _selectedConversion; }
        }

        /// <summary>
        /// Has no change notification; the option setters raise ActionButtonText themselves after
        /// changing the action.
        /// </summary>
        public TaskAction SelectedAction
        {
            get { return _selectedAction; }
            set { _selectedAction = value; }
        }

        /// <summary>
        /// Choosing a conversion also ticks ConvertOption, so the action becomes DownloadAndConvert
        /// before sizes, the estimate and the extension are recomputed for the new conversion.
        /// </summary>
        public string SelectedConversion
        {
            get { return _selectedConversion.GetDescription(); }
            set
            {
                // Choosing the same description again returns here, so the Convert option is not
                // ticked again.
                if (_selectedConversion.GetDescription() == value) return;
                // A description that matches no member falls back to default(ConversionType).
                _selectedConversion = ConversionOutputFromString(value);
                SetConversionOptionManually();
                FillSizes();
                UpdateEstimatedVideoSize();
                UpdateExtension();

                UpdateExportToiTunesVisibility();
                // A conversion with no stored entry ends unchecked; otherwise its saved
                // per-conversion state is restored. The state is read before the setter writes it.
                var needToExportToiTunes = false;
                foreach (var pair in _settings.iTunesCheckBoxStates)
                {
                    if (pair.Item1 == _selectedConversion)
                    {
                        needToExportToiTunes = pair.Item2;
                        break;
                    }
                }
                NeedToExportToiTunes = needToExportToiTunes;

                OnPropertyChanged("SelectedConversion");
            }
        }

        /// <summary>
        /// Unlike the other two options, this setter also recomputes sizes and the size estimate,
        /// because downloading without conversion changes which sizes apply.
        /// </summary>
        public bool OnlyDownloadOption
        {
            get { return _onlyDownloadOption; }
            set
            {
                _onlyDownloadOption = value;
                if (_onlyDownloadOption)
                {
                    SelectedAction = TaskAction.Download;
                    UpdateExtension();
                }
                else
                {
                    NeedToExportToiTunes = false;
                }
                UpdateBrushes();
                FillSizes();
                UpdateEstimatedVideoSize();
                OnPropertyChanged("ActionButtonText");
                OnPropertyChanged("OnlyDownloadOption");

            }
        }

        /// <summary>
        /// The getter needs OutputFile to be set; InitializeOutputFiles assigns it through
        /// OutputFileIndex.
        /// </summary>
        public string OutputFileEditablePath
        {
            get
            {
                return _outputFile.FilePath;
            }
            set
            {
                if (_outputFile.FilePath == value)
                    return;
                // Clearing the text does not clear the output. It only reselects the first folder
                // entry when no entry is selected.
                if (String.IsNullOrWhiteSpace(value))
                {
                    if (OutputFileIndex < 0)
                    {
                        OutputFileIndex = 0;
                    }
                }
                else
                {
                    // Any exception raised while splitting the typed path or applying it is logged
                    // and swallowed, so bad input does not reach the binding.
                    try
                    {
                        OutputFile = new OutputPathViewModel(Path.GetFileName(value), Path.GetDirectoryName(value));
                        // Runs even when only the folder changed; the OutputFile setter calls this
                        // only when the file name differs.
                        UpdateNamesExecute();
                    }
                    catch
                    {
                        _logger.Info("Exception while setting output file");
                    }
                }
            }
        }

        public int OutputFileIndex
        {
            get { return _outputFileIndex; }
            // A negative value leaves OutputFile unchanged. A non-negative value must be a valid
            // index into OutputFiles, or the indexer throws.
            set
            {
                if (value == _outputFileIndex)
                    return;
                _outputFileIndex = value;
                if (_outputFileIndex >= 0)
                    OutputFile = OutputFiles[_outputFileIndex];
                OnPropertyChanged("OutputFileIndex");
            }
        }

        public double EstimatedVideoSize
        {
            get { return _estimatedVideoSize; }
            set
            {
                if (_estimatedVideoSize == value)
                    return;
                _estimatedVideoSize = value;
                OnPropertyChanged("EstimatedVideoSize");
            }
        }

        public double AvailableFreeSpace
        {
            get { return _availableFreeSpace; }
            set
            {
                if (_availableFreeSpace == value)
                    return;
                _availableFreeSpace = value;
                OnPropertyChanged("AvailableFreeSpace");
            }
        }

        public bool NeedToExportToiTunes
        {
            get { return _needToExportToiTunes; }
            set
            {
                if (_needToExportToiTunes == value)
                    return;
                _needToExportToiTunes = value;
                // Only the first stored pair for the current conversion is updated. A conversion
                // without a stored pair keeps its state in this field only.
                foreach(var pair in _settings.iTunesCheckBoxStates)
                {
                    if (pair.Item1 == _selectedConversion)
                    {
                        pair.Item2 = value;
                        break;
                    }
                }
                OnPropertyChanged("NeedToExportToiTunes");
            }
        }

        public bool ExportToiTunesVisibility
        {
            get { return _exportToiTunesVisibility; }
            set
            {
                if (_exportToiTunesVisibility == value)
                    return;
                _exportToiTunesVisibility = value;
                OnPropertyChanged("ExportToiTunesVisibility");
            }
        }

        public bool ConvertOption
        {
            get { return _convertOption; }
            set
            {
                _convertOption = value;
                if (_convertOption)
                {
                    SelectedAction = TaskAction.DownloadAndConvert;
                    UpdateExtension();
                }
                UpdateBrushes();
                UpdateExportToiTunesVisibility();
                OnPropertyChanged("ActionButtonText");
                OnPropertyChanged("ConvertOption");
            }
        }

        public string ActionButtonText
        {
            get
            {
                // SaveAdaptiveAudio shares the convert label. Any other value falls back to the
                // download label.
                switch (SelectedAction)
                {
                    case TaskAction.Download:
                        return DravotoCommon.WndLoginButtonDownload;
                    case TaskAction.ExtractAudio:
                        return DravotoVideoDownloader.WndLoginButtonExtract;
                    case TaskAction.DownloadAndConvert:
                    case TaskAction.SaveAdaptiveAudio:
                        return DravotoVideoDownloader.WndLoginButtonDownloadAndConver;
                    default:
                        return DravotoCommon.WndLoginButtonDownload;
                }
            }
        }

        public Brush ConvertFileSizeBrush
        {
            get { return _convertFileSizeBrush; }
            set
            {
                // Compares by reference, so a different brush instance with equal colour still
                // notifies.
                if (ReferenceEquals(_convertFileSizeBrush, value))
                    return;
                _convertFileSizeBrush = value;
                OnPropertyChanged("ConvertFileSizeBrush");
            }
        }

        public ObservableCollection<string> ConversionValues
        {
            get { return _conversionValues; }
        }

        public OutputPathViewModel OutputFile
        {
            get { return _outputFile; }
            set
            {
                if (ReferenceEquals(value, _outputFile)) return;
                // Worked out before the swap, because after it the old name is gone. When an
                // output already exists, value must not be null, since its FileName is read here.
                bool fileNameChanged = _outputFile == null || _outputFile.FileName != value.FileName;
                _outputFile = value;
                OnPropertyChanged("OutputFile");
                OnPropertyChanged("OutputFileEditablePath");
                UpdateCollection();
                UpdateEstimatedVideoSize();
                if (fileNameChanged)
                {
                    // Copies the new base name to every folder entry and reapplies the extension.
                    UpdateNamesExecute();
                }
                // Selects the first entry whose folder equals the new file's folder, using an
                // exact, case-sensitive comparison. For example, with entries in C:\A and C:\B, a
                // file C:\B\x.mp4 gives index 1. If nothing matches, the previous index stays.
                for (int i = 0; i < OutputFiles.Count; i++)
                {
                    var candidate = OutputFiles[i];
                    if (string.Equals(System.IO.Path.GetDirectoryName(_outputFile.FilePath), System.IO.Path.GetDirectoryName(candidate.FilePath)))
                    {
                        _outputFileIndex = i;
                        OnPropertyChanged("OutputFileIndex");
                        return;
                    }
                }
            }
        }


        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
         /// <summary>
         /// Supplied by the view. It must be set before the window can close without
         /// SetViewClosedByRequest having been called.
         /// </summary>
         public ICommand RequestClose { get { return _requestClose; } set { _requestClose = value; } }
        /// <summary>
        /// The commands are created on first access and then cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand BeforeViewClosedCommand
        {
            get
            {
                return _beforeViewClosed
                       ?? (_beforeViewClosed =
                           new DelegateCommand(BeforeViewClosedExecute));
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                return _downloadCommand
                       ?? (_downloadCommand =
                           new DelegateCommand(DownloadExecute, DownloadCanExecute));
            }
        }

        public ICommand UpdateNamesCommand
        {
            get
            {
                return _updateNames
                       ?? (_updateNames =
                           new DelegateCommand(UpdateNamesExecute));
            }
        }

        public ICommand ChooseFolderCommand
        {
            get
            {
                return _chooseFolder
                       ?? (_chooseFolder =
                           new DelegateCommand<string>(ChooseFolderExecute));
            }
        }

        protected void SetViewClosedByRequest()
        {
            _isViewClosedByRequest = true;
        }

        private void BeforeViewClosedExecute()
        {
            // When the user closed the window directly, the view is asked to close through
            // RequestClose. Other listeners are told the quality window is closing in both cases.
            if (!_isViewClosedByRequest)
            {
                RequestClose.Execute(null);
            }
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CloseQualityWindow, null);
        }

        /// <summary>
        /// Keeps the folder history most-recent-first. For example, [D, C, E] with folder C becomes
        /// [C, D, E], and a new folder F gives [F, D, C, E]. Only the first match is removed.
        /// </summary>
        protected void SaveTypeAndFolders()
        {
            var folder = OutputFile.Directory;
            var collection = UserSettings.Instance.LastSelectedFolders;
            var index = collection.IndexOf(folder);
            if (index >= 0)
                collection.RemoveAt(index);
            collection.Insert(0, folder);
            UserSettings.Instance.LastSelectedAction = SelectedAction;
            UserSettings.Instance.LastSelectedConversion = SelectedConversionType;
            UserSettings.Instance.SaveToRegistry();
        }

        /// <summary>
        /// Must be called before InitializeOutputFiles, which builds every entry name from this
        /// value.
        /// </summary>
        protected void SetOutputName(string name)
        {
            _outName = name;
        }

        protected void InitializeOutputFiles()
        {
            // Reset to -1 so that setting OutputFileIndex to 0 below is not skipped by the
            // equality check and really assigns OutputFile.
            _outputFileIndex = -1;
            string fileName;
            if (IsSingleVideo())
            {
                // A single video gets a provisional FLV extension, which UpdateExtension later
                // replaces. Several videos use the name unchanged as a subfolder name.
                fileName = _outName + OutputType.FLV.GetFileExtension();
            }
            else
            {
                fileName = _outName;
            }

            fileName = FilenameTools.RemoveInvalidCharsFromFileName(fileName);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "";
            }
            // One entry is created for each saved folder, all with the same name. At least one
            // saved folder is expected, because index 0 is read below.
            OutputFiles = new ObservableCollection<OutputPathViewModel>();
            foreach (var folder in _settings.LastSelectedFolders)
            {
                OutputFiles.Add(new OutputPathViewModel(fileName, folder));
            }
            OutputFileIndex = 0;
        }

        protected void SetLastActionAndConversion()
        {
            SelectedConversion = _settings.LastSelectedConversion.GetDescription();
            // All three are cleared before the saved action is applied, so exactly one option ends
            // up true. Order matters: SelectedConversion above sets ConvertOption true, which this
            // line undoes. Clearing also unchecks the export, so the state the conversion restored
            // is kept aside and set again at the end.
            var needToExportToiTunes = NeedToExportToiTunes;
            // The chain is evaluated right to left, so ConvertOption is cleared first and
            // OnlyDownloadOption last.
            OnlyDownloadOption = ExtractAudioOption = ConvertOption = false; //default action
            SelectedAction = _settings.LastSelectedAction;
            switch (SelectedAction)
            {
                case TaskAction.Download:
                    OnlyDownloadOption = true;
                    break;
                case TaskAction.ExtractAudio:
                    ExtractAudioOption = true;
                    break;
                case TaskAction.DownloadAndConvert:
                    ConvertOption = true;
                    break;
                // ConvertOption's setter sets the action to DownloadAndConvert, so a saved
                // SaveAdaptiveAudio ends up as DownloadAndConvert. An unlisted action leaves every
                // option cleared but keeps the saved action.
                case TaskAction.SaveAdaptiveAudio:
                    ConvertOption = true;
                    break;
                default:
                    break;
            }
            NeedToExportToiTunes = needToExportToiTunes;
        }

        /// <summary>
        /// The checkbox is shown only while converting and only for conversions that report
        /// CanExportToiTunes.
        /// </summary>
        protected void UpdateExportToiTunesVisibility()
        {
            ExportToiTunesVisibility = ConvertOption && _selectedConversion.CanExportToiTunes();
        }

        /// <summary>
        /// Puts the base name of OutputFile on every entry, without an extension, and then lets
        /// UpdateExtension add the right one. For example, OutputFile clip.mp4 and entry video.flv
        /// give clip, then clip plus the derived extension. Entries with a null name are skipped.
        /// </summary>
        protected void UpdateNamesExecute()
        {
            if (OutputFile == null || IsNothingSelect()) return;
            var filename = Path.GetFileNameWithoutExtension(OutputFile.FileName);
            foreach (var candidate in OutputFiles)
            {
                var file = Path.GetFileNameWithoutExtension(candidate.FileName);
                if (null != file)
                    candidate.FileName = filename;
            }
            UpdateExtension();
        }

        /// <summary>
        /// Derived classes override this to call ChangeOutputNames with the extension that matches
        /// the current action and conversion.
        /// </summary>
        protected virtual void UpdateExtension()
        {
        }

        /// <summary>
        /// ext is compared with Path.GetExtension output, so it should include the leading dot. For
        /// example, clip with .mp3 becomes clip.mp3. OutputFile is handled separately because a
        /// dialog or typed path may have made it an object that is not in the list.
        /// </summary>
        protected void ChangeOutputNames(string ext)
        {
            if (OutputFiles != null)
            {
                foreach (var candidate in OutputFiles)
                {
                    if (Path.GetExtension(candidate.FileName) != ext)
                        candidate.FileName = Path.ChangeExtension(candidate.FileName, ext);
                }
            }
            if (OutputFile != null && Path.GetExtension(OutputFile.FileName) != ext)
                OutputFile.FileName = Path.ChangeExtension(OutputFile.FileName, ext);
        }

        /// <summary>
        /// Default extension for the save dialog; the empty default leaves the dialog without a
        /// type-specific extension.
        /// </summary>
        protected virtual string GetExtensionForDialog()
        {
            return string.Empty;
        }


        private void SetConversionOptionManually()
        {
            ConvertOption = true;
        }

        /// <summary>
        /// Linear search over all members by description. It returns default(ConversionType) when
        /// nothing matches.
        /// </summary>
        private static ConversionType ConversionOutputFromString(string source)
        {
            return Enum.GetValues(typeof(ConversionType)).Cast<ConversionType>().FirstOrDefault(
                conversionOutput => conversionOutput.GetDescription() == source);
        }

        /// <summary>
        /// Offers every conversion by its description except NoConversion, which cannot be chosen
        /// from the list.
        /// </summary>
        private void SetConversionValues()
        {
            _conversionValues = new ObservableCollection<string>();
            foreach (ConversionType conversionOutput in Enum.GetValues(typeof(ConversionType)))
                _conversionValues.Add(conversionOutput.GetDescription());
            _conversionValues.Remove(ConversionType.NoConversion.GetDescription());
        }


        /// <summary>
        /// The path argument is used only for a single video. For several videos, a folder browser
        /// is shown instead.
        /// </summary>
        private void ChooseFolderExecute(string path)
        {
            if (IsSingleVideo())
                ChooseSingleFileFolder(path);
            else
                ChooseMultipleFilesFolder();
        }

        private void ChooseMultipleFilesFolder()
        {
            // The output name is the title turned into a folder name, with "No title" as a
            // fallback. Cancelling the dialog leaves the output unchanged.
            var dirTitle = string.IsNullOrWhiteSpace(Title) ? "No title" : Title;
            dirTitle = FilenameTools.RemoveInvalidCharsFromPath(dirTitle);
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            var res = dialog.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                var rootFolder = dialog.SelectedPath;
                OutputFile = new OutputPathViewModel(dirTitle, rootFolder);
            }
        }

        private void ChooseSingleFileFolder(string path)
        {
            _outName = Path.GetFileNameWithoutExtension(path);
            // The picked path's name replaces the stored output name. The title is used only when
            // that name is empty.
            var fileName = string.IsNullOrEmpty(_outName) ? Title : _outName;

            var exportDirectory = Path.GetDirectoryName(path);
            // A missing export folder is created so the dialog can open in it. If creation fails,
            // the dialog starts in the user's Documents folder instead.
            try
            {
                if (exportDirectory != null)
                    if (!Directory.Exists(exportDirectory))
                        Directory.CreateDirectory(exportDirectory);
            }
            catch (Exception e)
            {
                _logger.WarnException("Failed to set root directory from registry", e);
                exportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            var dialog = new SaveFileDialog { OverwritePrompt = true, FileName = fileName, InitialDirectory = exportDirectory };
            var defext = GetExtensionForDialog();
            dialog.DefaultExt = defext;
            // The filter offers the type-specific entry first and an all-files entry second.
            dialog.Filter = FileExtensions.GetDialogFilter(defext) + "|" + DravotoCommon.FilterAllFiles + "|*.*";
            var res = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null count as cancel.
            if (res != true)
                return;
            if (String.IsNullOrEmpty(dialog.FileName))
                return;
            OutputFile = new OutputPathViewModel(Path.GetFileName(dialog.FileName), Path.GetDirectoryName(dialog.FileName));
        }

    }
}
