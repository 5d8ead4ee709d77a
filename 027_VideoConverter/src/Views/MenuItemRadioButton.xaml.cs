/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoConverter.Views
{

    public partial class MenuItemRadioButton : UserControl
    {
        public MenuItemRadioButton()
        {
            InitializeComponent();
        }
    }
}
