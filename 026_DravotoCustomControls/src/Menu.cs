using System.Windows;
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// Menu whose generated items are RadioMenuItems.
    /// </summary>
    public class Menu : System.Windows.Controls.Menu
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadioMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem;
        }
    }
}
