/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install
{
    public partial class KingLevelPack : UserControl
    {
        public KingLevelPack()
        {
            InitializeComponent();
        }
    }
}
