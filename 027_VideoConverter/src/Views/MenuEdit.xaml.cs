using System.Windows;
using VideoConverter.ViewModels;
using System.Windows.Controls;
using Dravoto.CustomControls;

using Menu = Dravoto.CustomControls.Menu;


namespace VideoConverter.Views
{
  public partial class MenuEdit : RadioMenuItem
  {

    /// <summary>
    /// The six edit entries are declared in the XAML; this constructor only loads them.
    /// </summary>
    public MenuEdit()
    {
      InitializeComponent();
    }

  }
}
