using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Common.Data
{
	/// <summary>
	/// Lets the items of a list box (a wrap panel of pictures) be put in another order by dragging them: the
	/// dragged item moves to the place of the item it is dropped on, in the list box's ObservableCollection.
	/// </summary>
	public class DragDropManagerWrapListBox<T> where T : class
	{
		private readonly Window _window;
		private ListBox _listBox;
		private Point _startPoint;
		private T _dragged;

		public DragDropManagerWrapListBox(ListBox listBox, Window window)
		{
			_window = window;
			ListBox = listBox;
		}

		public ListBox ListBox
		{
			get { return _listBox; }
			set
			{
				if (_listBox == value)
					return;
				if (_listBox != null)
				{
					_listBox.PreviewMouseLeftButtonDown -= ListBox_PreviewMouseLeftButtonDown;
					_listBox.PreviewMouseMove -= ListBox_PreviewMouseMove;
					_listBox.Drop -= ListBox_Drop;
				}
				_listBox = value;
				if (_listBox != null)
				{
					_listBox.AllowDrop = true;
					_listBox.PreviewMouseLeftButtonDown += ListBox_PreviewMouseLeftButtonDown;
					_listBox.PreviewMouseMove += ListBox_PreviewMouseMove;
					_listBox.Drop += ListBox_Drop;
				}
			}
		}

		private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_startPoint = e.GetPosition(_window);
			_dragged = ItemAt(e.OriginalSource as DependencyObject);
		}

		private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (_dragged == null || e.LeftButton != MouseButtonState.Pressed)
				return;
			Vector moved = _startPoint - e.GetPosition(_window);
			if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
				&& System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
				return;
			T dragged = _dragged;
			_dragged = null;
			DragDrop.DoDragDrop(_listBox, dragged, DragDropEffects.Move);
		}

		private void ListBox_Drop(object sender, DragEventArgs e)
		{
			var dropped = e.Data.GetData(typeof(T)) as T;
			var target = ItemAt(e.OriginalSource as DependencyObject);
			var items = _listBox.ItemsSource as ObservableCollection<T>;
			if (dropped == null || target == null || items == null || dropped == target)
				return;
			items.Move(items.IndexOf(dropped), items.IndexOf(target));
		}

		private T ItemAt(DependencyObject element)
		{
			while (element != null && !(element is ListBoxItem))
			{
				element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
			}
			return element == null ? null : _listBox.ItemContainerGenerator.ItemFromContainer(element) as T;
		}
	}
}
