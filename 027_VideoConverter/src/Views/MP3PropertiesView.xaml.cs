/*
 * Code-behind for a non-rectangular conversion settings dialog. It takes the shared window style,
 * hides the join panel and check box on request before showing modally, and maps Escape to closing
 * and Return to the convert command of the data context.
 */
using Dravoto.CustomControls;
using System.Windows;
using System.Windows.Input;
using VideoConverter.ViewModels;

namespace VideoConverter.Views
{
    public partial class MP3PropertiesView : NonRectWindow
    {

        public MP3PropertiesView()
        {
            InitializeComponent();
            Style = (Style)TryFindResource("MyWindowStyle");
        }
        public void ShowDialog(bool JoinVisible)
        {
            if (!JoinVisible)
            {
                spJoin.Visibility = Visibility.Collapsed;
                chJoin.Visibility = Visibility.Collapsed;
            }
            // The no-argument ShowDialog blocks until the window closes, and its result is
            // dropped.
            ShowDialog();
        }
        private void NonRectWindow_KeyDown(object sender, KeyEventArgs e)
        {
          if (e.Key == Key.Escape)
            Close();
          else
            if (e.Key == Key.Return)
            {
              btnConvert.Focus();
              (DataContext as ConvertPropertiesViewModel).ConvertCommand.Execute(null);
            }
            
        }
    }
}
