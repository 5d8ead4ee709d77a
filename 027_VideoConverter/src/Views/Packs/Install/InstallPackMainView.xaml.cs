using System;
using System.Windows.Input;
using Dravoto.CustomControls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackMainView.xaml
    /// </summary>
    public partial class InstallPackMainView : NonRectWindow, IPackOfferView
    {
        public InstallPackMainView()
        {
            InitializeComponent();
            MouseLeftButtonDown += WindowMouseLeftButtonDown;
        }

        public event EventHandler DragMoveStartedEvent;
        public event EventHandler DragMoveFinishedEvent;

        /// <summary>
        /// DragMove blocks until the button is released: started is raised before the move, finished after it.
        /// </summary>
        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMoveStartedEvent?.Invoke(this, EventArgs.Empty);
            DragMove();
            DragMoveFinishedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Has an event-handler signature, so it can be wired to any event that should close the
        /// window.
        /// </summary>
        public void CloseWindow(object sender = null, EventArgs args = null)
        {
            Close();
        }
    }
}
