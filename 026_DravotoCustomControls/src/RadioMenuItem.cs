/*
 * Extends MenuItem so that an item can display a radio button or a check box taken from its
 * template, chosen by Mode. OnApplyTemplate looks up the PART_radio and PART_check parts, copies
 * GroupName to the radio part and hooks the event handlers. After that, the item's Checked and
 * Unchecked events push state into the matching part, and each part's own Checked and Unchecked
 * events show or hide it. RadioMark and CheckMark modes make the item checkable when the template
 * is applied.
 */
using System.Windows;
using System.Windows.Controls;

using Dravoto.CustomControls.Enums;

using Visibility = System.Windows.Visibility;

namespace Dravoto.CustomControls
{
	//Класс для инициализации MenuItem как элемента соответствующего RadioButton (т.е. в одной группе
	//может быть только одна выбранная кнопка
	//Нужен для полей с настройками (т.е. настроек может быть выбрана только тольо одна)
	public class RadioMenuItem : MenuItem
	{
		public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode",
		  typeof(MenuItemMode), typeof(RadioMenuItem), new PropertyMetadata(MenuItemMode.Simple));
		public MenuItemMode Mode
		{
			get { return (MenuItemMode)GetValue(ModeProperty); }
			set { SetValue(ModeProperty, value); }
		}

		public static DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string),
		  typeof(RadioMenuItem), new PropertyMetadata(string.Empty, OnGroupNameChanged));
		public string GroupName
		{
			get { return (string)GetValue(GroupNameProperty); }
			set { SetValue(GroupNameProperty, value); }
		}
		/// <summary>
		/// Keeps the template's radio button in the same group as the item; if the template is not
		/// applied yet, OnApplyTemplate copies the name.
		/// </summary>
		private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RadioMenuItem radioMenuItem = (RadioMenuItem)d;

			if (radioMenuItem.RadioMark != null)
			{
				radioMenuItem.RadioMark.GroupName = (string)e.NewValue;
			}
		}

		//Инициализация кнопки
		private const string PART_radio = "PART_radio";
		/// <summary>
		/// Null until OnApplyTemplate finds PART_radio; it stays null if that part is missing or is
		/// not a RadioButton, because of the as cast.
		/// </summary>
		internal RadioButton RadioMark
		{
			get; private set;
		}
		private const string PART_check = "PART_check";
		internal CheckBox CheckMark
		{
			get; private set;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The item handlers are attached here rather than in the constructor, so checking the
			// item before its template exists updates no mark.
			this.Checked += RadioMenuItem_Checked;
			this.Unchecked += RadioMenuItem_Unchecked;

			//Radio
			RadioMark = this.GetTemplateChild(PART_radio) as RadioButton;
			if (RadioMark != null)
			{
				RadioMark.GroupName = this.GroupName;
				RadioMark.Checked += RadioMark_Checked;
				RadioMark.Unchecked += RadioMark_Unchecked;

				// This only runs for an item already checked at template time. In RadioMark mode
				// the radio is shown and checked; in any other mode it is hidden. An unchecked
				// item leaves the radio part's visibility as the template set it.
				if (this.IsChecked == true)
				{
					if (this.Mode == MenuItemMode.RadioMark)
					{
						RadioMark.Visibility = Visibility.Visible;
						RadioMark.IsChecked = true;
					}
					else
					{
						RadioMark.Visibility = Visibility.Hidden;
					}
				}
			}

			//Check
			CheckMark = this.GetTemplateChild(PART_check) as CheckBox;
			if (CheckMark != null)
			{
				CheckMark.Checked += CheckMark_Checked;
				CheckMark.Unchecked += CheckMark_Unchecked;

				// The check part is only adjusted in CheckMark mode; in other modes its visibility
				// and state are left as the template set them.
				if (this.Mode == MenuItemMode.CheckMark)
				{
					if (this.IsChecked == true)
					{
						CheckMark.Visibility = Visibility.Visible;
						CheckMark.IsChecked = true;
					}
					else
					{
						CheckMark.Visibility = Visibility.Hidden;
					}
				}
			}

			// Simple mode leaves IsCheckable unchanged. A Simple item made checkable in markup
			// still toggles, but its handlers return at the Simple case.
			if (this.Mode == MenuItemMode.CheckMark || this.Mode == MenuItemMode.RadioMark)
			{
				this.IsCheckable = true;
			}
		}

		/// <summary>
		/// In RadioMark mode, unchecking the item sets the radio part to checked rather than
		/// clearing it. The radio is cleared only when another RadioButton with the same GroupName
		/// becomes checked, which raises RadioMark_Unchecked and hides it.
		/// </summary>
		private static void RadioMenuItem_Unchecked(object sender, RoutedEventArgs e)
		{
			RadioMenuItem radioMenuItem = (RadioMenuItem)sender;
			// Items that are not checkable are ignored; IsCheckable is set for the two mark modes
			// in OnApplyTemplate.
			if (!radioMenuItem.IsCheckable)
			{
				return;
			}

			switch (radioMenuItem.Mode)
			{
				case MenuItemMode.Simple:
					return;

				case MenuItemMode.RadioMark:
					if (radioMenuItem.RadioMark != null)
					{
						radioMenuItem.RadioMark.IsChecked = true;
					}
					break;

				case MenuItemMode.CheckMark:
					if (radioMenuItem.CheckMark != null)
					{
						radioMenuItem.CheckMark.IsChecked = false;
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Copies the checked state into the part that matches Mode. That part's own Checked
		/// handler then makes it visible, and checking a radio part unchecks the others that share
		/// its GroupName.
		/// </summary>
		private static void RadioMenuItem_Checked(object sender, RoutedEventArgs e)
		{
			RadioMenuItem radioMenuItem = (RadioMenuItem)sender;
			if (!radioMenuItem.IsCheckable)
			{
				return;
			}

			switch (radioMenuItem.Mode)
			{
				case MenuItemMode.Simple:
					return;

				case MenuItemMode.RadioMark:
					if (radioMenuItem.RadioMark != null)
					{
						radioMenuItem.RadioMark.IsChecked = true;
					}
					break;

				case MenuItemMode.CheckMark:
					if (radioMenuItem.CheckMark != null)
					{
						radioMenuItem.CheckMark.IsChecked = true;
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// These part handlers make each mark visible exactly while its IsChecked is true. Hidden
		/// keeps the mark's layout space, so the menu text does not shift when a mark is hidden.
		/// </summary>
		private void CheckMark_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckMark.Visibility = Visibility.Hidden;
		}
		private void CheckMark_Checked(object sender, RoutedEventArgs e)
		{
			CheckMark.Visibility = Visibility.Visible;
		}

		private void RadioMark_Unchecked(object sender, RoutedEventArgs e)
		{
			RadioMark.Visibility = Visibility.Hidden;
		}
		private void RadioMark_Checked(object sender, RoutedEventArgs e)
		{
			this.RadioMark.Visibility = Visibility.Visible;
		}
	}
}
