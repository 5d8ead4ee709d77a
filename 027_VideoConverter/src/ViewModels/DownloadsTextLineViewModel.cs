/*
 * A header line that folds and unfolds a list of downloads. Its command flips IsExpanded, passes
 * the new state to the optional ExpandDownloads callback, and then refreshes the expand or
 * collapse image.
 */
using System.Drawing;
using System.Windows.Input;
using ConverterCommon.ViewModels;
using VideoConverter.Commands;
using VideoConverter.Properties;

namespace VideoConverter.ViewModels
{
    public class DownloadsTextLineViewModel : ProgressTextLineViewModelBase
    {
        private const string StateImageString = "StateImage";
        public delegate void ExpandDownloadsHandler(bool expand);

        public DownloadsTextLineViewModel(string format) : base(format)
        {

        }
        /// <summary>
        /// Setting this directly does not raise a change for StateImage; only Expand does.
        /// </summary>
        public bool IsExpanded { get; set; }

        public override Bitmap StateImage
        {
            get
            {
                // Shows the collapse image while expanded and the expand image otherwise.
                return IsExpanded ? Resources.collapse : Resources.expand;
            }
        }
        public ExpandDownloadsHandler ExpandDownloads { get; set; }
        private DelegateCommand _expandCommand;
        public ICommand ExpandCommand
        {
            get
            {
                // Created on first access, and the same instance is reused after that.
                if (_expandCommand == null)
                {
                    _expandCommand = new DelegateCommand(() => Expand());
                }
                return _expandCommand;

            }
        }
        private void Expand()
        {
            IsExpanded = !IsExpanded;
            // The callback is optional; without one, only the flag and the image change.
            if (ExpandDownloads != null)
            {
                ExpandDownloads(IsExpanded);
            }
            OnPropertyChanged(StateImageString);
        }
    }
}
