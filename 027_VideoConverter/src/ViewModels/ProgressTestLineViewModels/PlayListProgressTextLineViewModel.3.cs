/*
 * Progress line for a playlist entry. It keeps the base line's behaviour and only narrows when the
 * process indicator is shown. The two constructors match the base ones, one without a site and one
 * with a site.
 */
using System;
using Analytics;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using AlvaLin;
using Monetization.Services;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
    {
        public PlayListProgressTextLineViewModel(string format, IOptions options, bool isSuperSpeedPackFormVisible, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : base(format, options, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
        {
        }

        public PlayListProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
        {
        }

        public override bool ProcessVisibility
        {
            get
            {
                // The indicator appears only once the download has finished. For example, with the
                // pack form hidden, State Downloaded and ProcessState DownloadingCompleted, it
                // returns true. Any other state, or a visible pack form, hides it.
                return !IsSuperSpeedPackFormVisible && State == LineState.Downloaded && ProcessState == ProcessState.DownloadingCompleted;
            }
        }
    }
}
