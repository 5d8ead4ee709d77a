/*
 * A playlist progress line whose ProcessVisibility is true only when the line is downloading and
 * its process was canceled; both constructors pass their arguments to the base unchanged.
 */
using ConverterCommon.Models;
using ConverterCommon.ViewModels;
using AlvaLin;

namespace VideoConverter.ViewModels
{
    public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
    {
        #region Initialization

        public PlayListProgressTextLineViewModel(string format)
            : base(format)
        {
        }

        public PlayListProgressTextLineViewModel(string format, SiteID siteId)
            : base(format, siteId)
        {
        }

        #endregion

        public override bool ProcessVisibility
        {
            get
            {
                return State == LineState.Download && ProcessState == ProcessState.Canceled;
            }
        }
    }
}
