using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Analytics;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using Monetization.Services;
using NLog;

namespace ConverterCommon.ViewModels
{
    /// <summary>
    /// A line of the progress window: one row of the job (its name, output file, format, state and percent).
    /// </summary>
    public abstract class ProgressTextLineViewModelBase : INotifyPropertyChanged
    {
        private static readonly Logger _baseLogger = LogManager.GetCurrentClassLogger();

        protected readonly string _format;
        protected readonly IAnalytics _analytics;
        protected readonly IPackRegistry _packRegistry;
        protected IDravotoPlayer _dravotoPlayer;
        private readonly Func<bool> _isBindingsEnabled;
        private string _name;
        private string _fileName;
        private string _formatProperties;
        private double _percent;
        private ProcessState _processState;
        private LineState _state;
        private bool _isSuperSpeedPackFormVisible;
        private object _siteImage;

        protected ProgressTextLineViewModelBase(string format)
            : this(format, false, null, null, null, null)
        {
        }

        protected ProgressTextLineViewModelBase(string format, bool isSuperSpeedPackFormVisible, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
        {
            _format = format;
            _isSuperSpeedPackFormVisible = isSuperSpeedPackFormVisible;
            _isBindingsEnabled = isBindingsEnabled;
            _analytics = analytics;
            _packRegistry = packRegistry;
            _dravotoPlayer = dravotoPlayer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Kept untyped underneath so a line loads where WPF is missing (tests under Mono): a site's icon (SiteIcon, a PNG)
        /// becomes the image when the view first reads it.
        /// </summary>
        public BitmapImage SiteImage
        {
            get
            {
                var png = _siteImage as byte[];
                if (png != null)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = new MemoryStream(png);
                    image.EndInit();
                    _siteImage = image;
                }
                return (BitmapImage)_siteImage;
            }
            protected set { _siteImage = value; }
        }

        protected byte[] SiteIcon
        {
            set { _siteImage = value; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public virtual string FormatProperties
        {
            get { return _formatProperties; }
            set
            {
                _formatProperties = value;
                OnPropertyChanged("FormatProperties");
            }
        }

        public double Percent
        {
            get { return _percent; }
            set
            {
                _percent = value;
                OnPropertyChanged("Percent");
            }
        }

        public virtual ProcessState ProcessState
        {
            get { return _processState; }
            set
            {
                _processState = value;
                OnPropertyChanged("ProcessState");
                OnPropertyChanged("ProcessVisibility");
                OnPropertyChanged("SuccessButtonVisibility");
                OnPropertyChanged("StateImage");
            }
        }

        public LineState State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged("State");
                OnPropertyChanged("ProcessVisibility");
                OnPropertyChanged("SuccessButtonVisibility");
            }
        }

        public bool IsSuperSpeedPackFormVisible
        {
            get { return _isSuperSpeedPackFormVisible; }
            set
            {
                _isSuperSpeedPackFormVisible = value;
                OnPropertyChanged("IsSuperSpeedPackFormVisible");
                OnPropertyChanged("ProcessVisibility");
            }
        }

        /// <summary>
        /// The progress bar shows while the line's job runs, unless the speed-pack form covers it.
        /// </summary>
        public virtual bool ProcessVisibility
        {
            get
            {
                return !IsSuperSpeedPackFormVisible && State == LineState.Progress
                    && (ProcessState == ProcessState.CurrentConverting || ProcessState == ProcessState.Converting
                        || ProcessState == ProcessState.Downloading || ProcessState == ProcessState.Paused);
            }
        }

        public virtual bool SuccessButtonVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Kept untyped underneath (VisibilityValue) so a line loads where WPF is missing (tests under Mono).
        /// </summary>
        public Visibility Visibility
        {
            get { return (Visibility)VisibilityValue; }
            set { VisibilityValue = value; }
        }

        protected virtual object VisibilityValue
        {
            get { return Visibility.Visible; }
            set { }
        }

        public virtual Bitmap StateImage
        {
            get { return null; }
        }

        protected static bool IsUrl(string str)
        {
            Uri uri;
            return Uri.TryCreate(str, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        protected static void SafeOpenUri(Uri uri)
        {
            try
            {
                Process.Start(uri.AbsoluteUri);
            }
            catch (Exception e)
            {
                _baseLogger.Warn(e, "Opening " + uri + " failed");
            }
        }

        /// <summary>
        /// Bindings hear of a change only while the window's bindings are on.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_isBindingsEnabled != null && !_isBindingsEnabled())
                return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
