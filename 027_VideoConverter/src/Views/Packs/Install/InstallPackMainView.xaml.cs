using System;
using Dravoto.CustomControls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackMainView.xaml
    /// </summary>
    public partial class InstallPackMainView : NonRectWindow
    {
        public InstallPackMainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Has an event-handler signature, so it can be wired to any event that should close the
        /// window.
        /// </summary>
        public void CloseWindow(object sender, EventArgs args)
        {
            Close();
        }
    }
}
