/*
 * View model for one row of a download progress list. It adds two things to the base progress
 * line: whether this row is the last one, which sets a bottom border, and a visibility flag. That
 * flag can be set from a bound Visibility value or directly through Expand. Both paths write the
 * base class's _visible field and raise the "Visibility" change.
 */
using System;
using System.Windows;
using Analytics;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using AlvaLin;
using Monetization.Services;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
    {
        private bool _isLast;

        public DownloadProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isLast, bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
        {
            _isLast = isLast;
        }

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                _isLast = value;
                // LastDownloadBorder is computed from _isLast and has no setter, so its binding
                // has to be told to read it again. Without this call the bottom line would stay on
                // whichever row was last before.
                OnPropertyChanged("LastDownloadBorder");
            }
        }

        public override Visibility Visibility
        {
            get { return BoolToVisibilityConverter.Convert(_visible); }
            set
            {
                // This turns the incoming Visibility back into the bool that the getter reads, so
                // the setter and the getter stay consistent with each other.
                _visible = InverseVisibilityConverter.Convert((Visibility)value);

                OnPropertyChanged("Visibility");
            }
        }

        public Thickness LastDownloadBorder
        {
            // Only the last row gets a one-unit bottom edge, which closes off the list. Every
            // other row has no border.
            get { return _isLast ? new Thickness(0, 0, 0, 1) : new Thickness(0, 0, 0, 0); }
        }

        public void Expand(bool value)
        {
            // Same effect as the Visibility setter, but it takes a bool directly, so no conversion
            // is needed.
            _visible = value;
            
            OnPropertyChanged("Visibility");
        }
    }
}
