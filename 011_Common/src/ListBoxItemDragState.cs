using System.Windows;
using System.Windows.Controls;

namespace Common
{
    /// <summary>
    /// Attached flags that item styles can trigger on. The setters are internal, so only this
    /// assembly changes them; the getters are public for styles and code.
    /// </summary>
    public static class ListBoxItemDragState
    {
        // Using a DependencyProperty as the backing store for IsBeingDragged.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsBeingDraggedProperty =
            DependencyProperty.RegisterAttached("IsBeingDragged", typeof(bool), typeof(ListBoxItemDragState), new UIPropertyMetadata(false));

        public static bool GetIsBeingDragged(ListBoxItem item)
        {
            return (bool)item.GetValue(IsBeingDraggedProperty);
        }

        internal static void SetIsBeingDragged(ListBoxItem item, bool value)
        {
            item.SetValue(IsBeingDraggedProperty, value);
        }

        // Using a DependencyProperty as the backing store for IsUnderDragCursor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsUnderDragCursorProperty =
            DependencyProperty.RegisterAttached("IsUnderDragCursor", typeof(bool), typeof(ListBoxItemDragState), new UIPropertyMetadata(false));

        public static bool GetIsUnderDragCursor(ListBoxItem item)
        {
            return (bool)item.GetValue(IsUnderDragCursorProperty);
        }

        internal static void SetIsUnderDragCursor(ListBoxItem item, bool value)
        {
            item.SetValue(IsUnderDragCursorProperty, value);
        }
    }
}
