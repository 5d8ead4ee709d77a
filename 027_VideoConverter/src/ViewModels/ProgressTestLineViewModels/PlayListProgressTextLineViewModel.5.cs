using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.Manager;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public class PlayListProgressTextLineViewModel : ProgressTextLineViewModel
    {
        public PlayListProgressTextLineViewModel(string format)
            : base(format)
        {
         
        }

        public PlayListProgressTextLineViewModel(string format, AlvaLin.SiteID siteId)
            : base(format, siteId)
        {

        }

        /// <summary>
        /// The process control is shown only for a line that failed while still in the Prepared
        /// state.
        /// </summary>
        public override bool ProcessVisibility
        {
            get
            {
                return State == LineState.Error && ProcessState == ProcessState.Prepared;
            }
        }
    }
}
