// Stand-in for the AttachedCommandBehavior library's CommandBehavior: the attached Command property.
using System.Windows;
using System.Windows.Input;

namespace Common
{
    public static class CommandBehavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandBehavior));

        public static ICommand GetCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }
    }
}
