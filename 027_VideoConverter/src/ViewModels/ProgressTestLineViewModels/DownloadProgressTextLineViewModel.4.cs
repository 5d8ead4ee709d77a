/*
 * Extends the progress line for a download entry with two pieces of view state. One is whether it
 * is the last line in its list, which decides its bottom border. The other is whether it is shown,
 * which Visibility and Expand both read and write through the same bool flag.
 */
using System;
using System.Windows;
using Analytics;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using AlvaLin;
using JetBrains.Annotations;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public partial class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
    {
        public DownloadProgressTextLineViewModel(
            [NotNull] string format,
            [NotNull] IOptions options,
            SiteID siteId,
            bool isLast,
            bool isSuperSpeedPackApplicable,
            Func<bool> isBindingsEnabled,
            IAnalytics analytics,
            IDravotoPlayer dravotoPlayer,
            [ShouldBeRemovedWithExperiment(typeof(OpenFilesInPlayerSplitTest))] ILicenseManagers licenseManagers)
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, dravotoPlayer, licenseManagers)
        {
            // The field is set directly, so no LastDownloadBorder notification fires during
            // construction.
            _isLast = isLast;
        }

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                _isLast = value;
                // LastDownloadBorder is computed from _isLast, so bindings must be told to re-read
                // it; IsLast raises no notification of its own.
                OnPropertyChanged("LastDownloadBorder");
            }
        }

        public override Visibility Visibility
        {
            get { return BoolToVisibilityConverter.Convert(_visible); }
            set
            {
                // The incoming Visibility is mapped back to the shared bool through
                // InverseVisibilityConverter, so this setter and Expand change the same state.
                _visible = InverseVisibilityConverter.Convert(value);
                OnPropertyChanged("Visibility");
            }
        }

        public Thickness LastDownloadBorder
        {
            get
            {
                if (!_isLast)
                    return new Thickness(0, 0, 0, 0);

                // Only the last line gets a 1-unit bottom edge; in a list of three lines, a single
                // rule is drawn under the third.
                return new Thickness(0, 0, 0, 1);
            }
        }

        public void Expand(bool value)
        {
            // Takes a bool instead of a Visibility but writes the same flag as the Visibility
            // setter, then raises the same notification.
            _visible = value;
            OnPropertyChanged("Visibility");
        }
    }
}
