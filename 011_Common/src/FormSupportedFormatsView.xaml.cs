using System.Windows;
using Dravoto.CustomControls;

namespace Common
{
    public partial class FormSupportedFormatsView : NonRectWindow
    {
        public FormSupportedFormatsView()
        {
            InitializeComponent();
            this.Style = (Style)TryFindResource("MyWindowStyle");
        }
    }
}
