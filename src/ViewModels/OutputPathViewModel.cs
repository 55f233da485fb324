using System.IO;
using Common.ViewModels;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// One candidate output: a file name in a folder; the dialogs rename it as the action or the
    /// conversion changes its extension.
    /// </summary>
    public class OutputPathViewModel : ViewModelBase
    {
        private string _fileName;
        private readonly string _directory;

        public OutputPathViewModel(string fileName, string directory)
        {
            _fileName = fileName;
            _directory = directory;
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName == value) return;
                _fileName = value;
                OnPropertyChanged("FileName");
                OnPropertyChanged("FilePath");
                OnPropertyChanged("DisplayFilePath");
            }
        }

        public string Directory
        {
            get { return _directory; }
        }

        public string FilePath
        {
            get { return Path.Combine(_directory ?? string.Empty, _fileName ?? string.Empty); }
        }

        public string DisplayFilePath
        {
            get { return FilePath; }
        }
    }
}
