using System;
using System.ServiceModel;
using System.Text;
using System.Windows;
using ConverterCommon.DataConverters;
using NLog;
using ConverterCommon.Enums;
using ConverterCommon.Models.ConvertSettings;
using Common.Service;
using ConverterCommon.Models.Manager;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    /// <summary>
    /// Download progress line that can be collapsed and draws a bottom border when it is the last
    /// one.
    /// </summary>
    public class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
    {
        #region Constructor

        public DownloadProgressTextLineViewModel(string format, AlvaLin.SiteID siteId, bool isLast)
            : base(format, siteId)
        {
            _isLast = isLast;
        }

        #endregion

        #region Fields

        private const string LastDownloadBorderString = "LastDownloadBorder";
        private const string VisibilityString = "Visibility";

        private bool _visible;
        private bool _isLast;

        #endregion

        #region Properties

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                _isLast = value;
                OnPropertyChanged(LastDownloadBorderString);
            }
        }

        public override Visibility Visibility
        {
            get { return BoolToVisibilityConverter.Convert(_visible); }
            set
            {
                // The incoming Visibility is converted back to a bool through
                // InverseVisibilityConverter.
                _visible = InverseVisibilityConverter.Convert(value);
                OnPropertyChanged(VisibilityString);
            }
        }

        public Thickness LastDownloadBorder
        {
            get {
                if (_isLast)
                {
                    // One-unit bottom border on the last line only.
                    return new Thickness(0, 0, 0, 1);
                }
                return new Thickness(0, 0, 0, 0);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Changes visibility directly without going through the Visibility setter's conversion.
        /// </summary>
        public void Expand(bool value)
        {
            _visible = value;
            OnPropertyChanged(VisibilityString);
        }

        #endregion
    }
}
