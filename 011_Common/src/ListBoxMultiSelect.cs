/*
 * An attached property that copies a ListBox's selected items into a bound IList. When the
 * property is set, the list is refilled from the current selection. A SelectionChanged handler is
 * also added that refills the list after each selection change, so the bound list tracks
 * ListBox.SelectedItems.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Common
{
    public class ListBoxMultiSelect
    {
        public static IList GetSelectedItems(DependencyObject d)
        {
            return (IList)d.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject d, IList value)
        {
            d.SetValue(SelectedItemsProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(ListBoxMultiSelect),
                                                new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the property is attached to a ListBox. Any other element throws
            // InvalidCastException here.
            ListBox listBox = (ListBox)d;

            ReSetSelectedItems(listBox);

            // The handler reads the attached property at each call rather than capturing
            // e.NewValue, so it fills whatever list is attached at that moment.
            listBox.SelectionChanged += (j, k) => { ReSetSelectedItems(listBox); };
        }

        private static void ReSetSelectedItems(ListBox listBox)
        {
            IList selectedItems = GetSelectedItems(listBox);
            // The bound list is cleared and refilled, so it must be writable; a null list is skipped.
            if (selectedItems == null)
                return;
            selectedItems.Clear();

            // Items are copied one by one, so the bound list holds the same objects in the
            // ListBox's selection order.
            if (listBox.SelectedItems != null)
            {
                foreach (object s in listBox.SelectedItems)
                    selectedItems.Add(s);
            }
        }
    }
}
