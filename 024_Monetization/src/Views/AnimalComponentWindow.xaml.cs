/*
 * A companion window that records when it has closed and lets the user drag it with the left mouse
 * button, raising DragMoveStartedEvent before the drag and DragMoveFinishedEvent after it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public partial class AnimalComponentWindow : IDragStartStopHandler
    {
        public bool IsClosed { get; private set; }

        public AnimalComponentWindow()
        {
            InitializeComponent();
            // Callers check IsClosed so that they do not change the window's visibility once it
            // has closed.
            Closed += (sender, args) => IsClosed = true;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DragMoveStartedEvent != null)
                    DragMoveStartedEvent(this, EventArgs.Empty);

                // DragMove blocks until the mouse button is released, so the finished event fires
                // only after the move ends.
                DragMove();

                if (DragMoveFinishedEvent != null)
                    DragMoveFinishedEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler DragMoveStartedEvent;
        public event EventHandler DragMoveFinishedEvent;
    }
}
