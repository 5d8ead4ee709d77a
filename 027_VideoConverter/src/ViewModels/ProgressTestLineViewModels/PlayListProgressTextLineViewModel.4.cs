/*
 * Progress line for a playlist entry. It differs from its base only in when the process area is
 * shown: while the line and its process are both Ready and the super speed pack form is hidden.
 * Its two constructors choose whether the base builds a site thumbnail.
 */
using System;
using Analytics;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using AlvaLin;
using JetBrains.Annotations;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Tools.LicenseManagers;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
    {
        /// <summary>
        /// No site id is given, so the base leaves SiteImage unset; SiteIdVisibility stays false
        /// and FormatProperties gets no dash prefix.
        /// </summary>
        public PlayListProgressTextLineViewModel(
            [NotNull] string format,
            IOptions options,
            bool isSuperSpeedPackFormVisible,
            Func<bool> isBindingsEnabled,
            IAnalytics analytics,
            IDravotoPlayer dravotoPlayer,
            [ShouldBeRemovedWithExperiment(typeof(OpenFilesInPlayerSplitTest))] ILicenseManagers licenseManagers)
            : base(format, options, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics, dravotoPlayer, licenseManagers)
        {}

        /// <summary>
        /// The base chain first runs the common constructor and then builds SiteImage from the
        /// site's thumbnail.
        /// </summary>
        public PlayListProgressTextLineViewModel(
            [NotNull] string format,
            IOptions options,
            SiteID siteId,
            bool isSuperSpeedPackApplicable,
            Func<bool> isBindingsEnabled,
            IAnalytics analytics,
            IDravotoPlayer dravotoPlayer,
            [ShouldBeRemovedWithExperiment(typeof (OpenFilesInPlayerSplitTest))] ILicenseManagers licenseManagers)
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, dravotoPlayer, licenseManagers)
        {}

        public override bool ProcessVisibility
        {
            get
            {
                // All three conditions must hold. A Ready line whose process has moved past Ready
                // hides the area, and so does any line while the super speed pack form is visible.
                return !IsSuperSpeedPackFormVisible && State == LineState.Ready &&
                           ProcessState == ProcessState.Ready;
            }
        }
    }
}
