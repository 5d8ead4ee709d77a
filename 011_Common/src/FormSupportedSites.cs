using System.Windows;

namespace Common
{
    /// <summary>
    /// Shows the list of supported sites as a dialog over the main window.
    /// </summary>
    public static class FormSupportedSites
    {
        public static void ShowNoPorn()
        {
            var view = new FormSupportedSitesView
            {
                Title = QuavaLia.FormSupportedSitesTitle,
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            };
            view.ShowDialog();
        }
    }
}
