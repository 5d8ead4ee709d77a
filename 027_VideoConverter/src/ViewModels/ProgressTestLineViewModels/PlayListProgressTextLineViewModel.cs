/*
 * A progress line used for playlist items. It adds two constructors, one without a site id and one
 * with it; only the second gets a site icon from the base class. It also changes the rule for
 * showing the in-process indicator.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using AlvaLin;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
	{
		public PlayListProgressTextLineViewModel(string format, IOptions options, bool isSuperSpeedPackFormVisible,
            Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics, global::Monetization.Services.IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
			: base(format, options, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
		{
		}

        public PlayListProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled,
            Analytics.IAnalytics analytics, global::Monetization.Services.IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
			: base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
		{
		}

        public override bool ProcessVisibility
		{
			get
			{
				// Shown only while the pack form is hidden, the line is Hidden and work is
				// InProcess; if any one of these is false, it returns false.
				return !IsSuperSpeedPackFormVisible && State == LineState.Hidden && ProcessState == ProcessState.InProcess;
			}
		}
	}
}
