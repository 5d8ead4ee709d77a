/*
 * An ICommand built from two optional delegates, plus a helper that reads the cursor position
 * through user32. SimpleCommand treats a missing CanExecuteDelegate as always executable and a
 * missing ExecuteDelegate as doing nothing. It ties CanExecuteChanged to
 * CommandManager.RequerySuggested, so WPF re-queries it along with other commands. MouseUtilities
 * gets the cursor in screen pixels from Windows and converts that point into the coordinates of a
 * given Visual.
 */
using System;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace Common
{
    public class SimpleCommand : ICommand
    {
        public Predicate<object> CanExecuteDelegate { get; set; }
		public Action<object> ExecuteDelegate { get; set; }

		#region ICommand Members

        public bool CanExecute(object parameter)
        {
            return CanExecuteDelegate == null ? true : CanExecuteDelegate(parameter);
		}

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to RequerySuggested, which holds them weakly, so a subscriber
            // must keep its own reference to its handler.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (ExecuteDelegate != null)
                ExecuteDelegate(parameter);
        }

        #endregion
    }
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        public static System.Windows.Point GetMousePosition(System.Windows.Media.Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            // PointFromScreen needs relativeTo to be connected to a PresentationSource, such as an
            // element shown in a window. Otherwise it throws InvalidOperationException.
            return relativeTo.PointFromScreen(new System.Windows.Point(mouse.X, mouse.Y));
        }
    }
}
