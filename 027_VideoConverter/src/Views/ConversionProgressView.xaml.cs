using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    /// <summary>
    /// The conversion's progress window (ConversionSuperSpeedPackProgressViewModel).
    /// </summary>
    public partial class ConversionProgressView : NonRectWindow
    {
        public ConversionProgressView()
        {
            InitializeComponent();
        }
    }
}
