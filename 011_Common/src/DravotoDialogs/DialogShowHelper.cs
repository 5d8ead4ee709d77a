using System.Linq;
using System.Windows;

namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows a window modally over the active window of the application.
    /// </summary>
    public static class DialogShowHelper
    {
        public static bool? ShowWindowAsDialog(Window window)
        {
            var application = Application.Current;
            if (application != null)
            {
                var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window)
                            ?? application.MainWindow;
                if (owner != null && owner != window && owner.IsLoaded)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            return window.ShowDialog();
        }
    }
}
