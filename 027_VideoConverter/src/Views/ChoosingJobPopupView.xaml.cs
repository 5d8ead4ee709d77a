/*
 * Builds a popup styled like the app's windows and bound to its owner's view model.
 */
using System.Windows;




namespace VideoConverter.Views
{
    public partial class ChoosingJobPopupView
    {
        public ChoosingJobPopupView(Window owner)
        {
            InitializeComponent();

            Style = (Style)TryFindResource("MyWindowStyle");
            // Bindings here then reach the owner's view model.
            DataContext = owner.DataContext;
            Owner = owner;
        }
    }
}
