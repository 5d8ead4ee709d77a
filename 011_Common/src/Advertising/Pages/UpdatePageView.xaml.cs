using System.Windows.Controls;

namespace Common.Advertising.Pages
{
    /// <summary>
    /// The new-version banner over an UpdatePageBase.
    /// </summary>
    public partial class UpdatePageView : UserControl
    {
        public UpdatePageView()
        {
            InitializeComponent();
        }
    }
}
