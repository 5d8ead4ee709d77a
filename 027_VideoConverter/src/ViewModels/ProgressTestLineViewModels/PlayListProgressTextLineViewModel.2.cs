/*
 * Progress row for a playlist. Both constructors pass their arguments to the base unchanged, and
 * the class only narrows when the process indicator is shown.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.ViewModels;
using AlvaLin;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
	{
        public PlayListProgressTextLineViewModel(String format, IOptions options, bool isSuperSpeedPackFormVisible, 
            Func<bool> isBindingsEnabled) 
            : base(format, options, isSuperSpeedPackFormVisible, isBindingsEnabled)
		{
		}

        public PlayListProgressTextLineViewModel(String format, IOptions options, SiteID siteId, 
            bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled) 
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled)
		{
		}

		public override bool ProcessVisibility
		{
			// All three conditions must hold. For example, with the speed-pack form hidden and
			// State at Progress, the indicator disappears once ProcessState moves past
			// Initializing.
			get { return !IsSuperSpeedPackFormVisible && State == LineState.Progress && ProcessState == ProcessState.Initializing; }
		}
	}
}
