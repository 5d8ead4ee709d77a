/*
 * Code-behind for the convert menu. Clicks on its format entries reach the main window's view
 * model, which is read from the data context of the static MainView instance.
 */
using System.Windows;
using VideoConverter.ViewModels;
using System.Windows.Controls;
using Dravoto.CustomControls;

using Menu = Dravoto.CustomControls.Menu;


namespace VideoConverter.Views
{
  public partial class MenuConvert : RadioMenuItem
  {

    public MenuConvert()
    {
      InitializeComponent();
    }

    // A format entry ("to" + the format's name) chooses that format.
    private void FormatItemClick(object sender, RoutedEventArgs e)
    {
      ((MainViewModel)MainView._MainView.DataContext).ChooseFormat(((FrameworkElement)e.OriginalSource).Name.Substring(2));
    }

  }
}
