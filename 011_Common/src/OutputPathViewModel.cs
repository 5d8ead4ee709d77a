using System.IO;
using Common.ViewModels;

namespace Common
{
    /// <summary>
    /// A recent output folder of the settings dialogs: the folder and the output file in it.
    /// </summary>
    public class OutputPathViewModel : ViewModelBase
    {
        private bool _onlyDirectoryShow;
        private string _fileName;

        public OutputPathViewModel(string fileName, string directory)
        {
            Directory = directory;
            _fileName = fileName;
        }

        public string Directory { get; }

        /// <summary>
        /// The output file's name; the folder's entries follow the dialog's file name.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("DisplayFilePath");
            }
        }

        public string FilePath
        {
            get { return string.IsNullOrEmpty(Directory) ? string.Empty : Path.Combine(Directory, _fileName ?? string.Empty); }
        }

        /// <summary>
        /// The folder alone while OnlyDirectoryShow (a format that writes several files), else the output file.
        /// </summary>
        public string DisplayFilePath
        {
            get { return _onlyDirectoryShow ? Directory : FilePath; }
        }

        public bool OnlyDirectoryShow
        {
            get { return _onlyDirectoryShow; }
            set
            {
                _onlyDirectoryShow = value;
                OnPropertyChanged("DisplayFilePath");
            }
        }
    }
}
