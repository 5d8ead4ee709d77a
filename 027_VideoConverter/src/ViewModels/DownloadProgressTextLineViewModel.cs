/*
 * Adds showing and hiding to a download progress line, plus a bottom border when the line is the
 * last in its list. Visibility is derived from a private flag that Expand and the Visibility
 * setter both update and announce.
 */
using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.ViewModels;
using DownloaderSDK;

namespace VideoConverter.ViewModels
{
    public class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
    {
        private const string LastDownloadBorderString = "LastDownloadBorder";
        private const string VisibilityString = "Visibility";

        private bool _visible;
        private bool _isLast;

        /// <summary>
        /// The site identifier goes straight to the base class; only the last-line flag is kept
        /// here.
        /// </summary>
        public DownloadProgressTextLineViewModel(string format, AlvaLin.SiteID siteId, bool isLast)
            : base(format, siteId)
        {
            _isLast = isLast;
        }
        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                // Raises the change for LastDownloadBorder, since that border depends on this
                // flag.
                _isLast = value;
                OnPropertyChanged(LastDownloadBorderString);
            }
        }
        public override Visibility Visibility
        {
            get
            {
                // Reads the flag through BoolToVisibilityConverter; the setter stores its value
                // through InverseVisibilityConverter.
                return BoolToVisibilityConverter.Convert(_visible);
            }
            set
            {
                _visible = InverseVisibilityConverter.Convert(value);
                OnPropertyChanged(VisibilityString);
            }
        }
        public Thickness LastDownloadBorder
        {
            get
            {
                // Only the last line gets a one-unit bottom border; all other lines have none.
                if (!_isLast)
                {
                    return new Thickness(0, 0, 0, 0);
                }
                return new Thickness(0, 0, 0, 1);
            }
        }
        /// <summary>
        /// Sets the flag directly, bypassing the converter used by the setter.
        /// </summary>
        public void Expand(bool value)
        {
            _visible = value;
            OnPropertyChanged(VisibilityString);
        }
    }
}
