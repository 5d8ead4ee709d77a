using System;
using System.Windows.Controls;

namespace VideoConverter.Views.Packs.Install
{
    /// <summary>
    /// Interaction logic for InstallPackEnterKeyView.xaml
    /// </summary>
    public partial class InstallPackEnterKeyView : UserControl
    {
        public InstallPackEnterKeyView()
        {
            InitializeComponent();
        }

        void TbKeyTextChanged(object sender, TextChangedEventArgs e)
        {
            // Trims spaces from a pasted or typed key. Setting Text fires the event again, which
            // stops once the text is already trimmed.
            tbKey.Text = tbKey.Text.Trim();
        }
    }
}
