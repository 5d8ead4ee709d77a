using Microsoft.Win32;

namespace ConverterCommon.Tools
{
    /// <summary>
    /// Gives the open-file dialog over the system's.
    /// </summary>
    public class FileDialogGetter
    {
        public IOpenFileDialog GetFileDialog(string initialDirectory, string filter, bool multiselect)
        {
            return new SystemOpenFileDialog(new OpenFileDialog { InitialDirectory = initialDirectory, Filter = filter, Multiselect = multiselect });
        }

        private class SystemOpenFileDialog : IOpenFileDialog
        {
            private readonly OpenFileDialog _dialog;

            public SystemOpenFileDialog(OpenFileDialog dialog)
            {
                _dialog = dialog;
            }

            public string[] FileNames
            {
                get { return _dialog.FileNames; }
            }

            public bool? ShowDialog()
            {
                return _dialog.ShowDialog();
            }
        }
    }
}
