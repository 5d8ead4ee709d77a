/*
 * A WPF control that opens its LinkURL through Process.Start when any mouse button is released
 * over it. A null or empty LinkURL does nothing. A launch failure shows its message in a message
 * box, except a Win32Exception whose ErrorCode differs from the tested value, which is dropped
 * without feedback.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
	//Класс для перехода по ссылкам из DravoTo
	public class LinkLabel : Control
	{
		public LinkLabel()
		{
			this.MouseUp += new MouseButtonEventHandler(LinkLabel_MouseUp);
		}

		private void LinkLabel_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (string.IsNullOrEmpty(this.LinkURL))
			{
				return;
			}

			try
			{
				Process.Start(this.LinkURL);
			}
			catch (Win32Exception Wex)
			{
				if (Wex.ErrorCode == -2147467259)
				{
					MessageBox.Show(Wex.Message);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		
		public string LinkURL
		{
			get { return (string)GetValue(LinkURLProperty); }
			set { SetValue(LinkURLProperty, value); }
		}

		/// <summary>
		/// The metadata default is used until LinkURL is set, so a control nobody configured still
		/// opens that address when clicked.
		/// </summary>
		public static DependencyProperty LinkURLProperty = DependencyProperty.Register("LinkURL", typeof(string),
		  typeof(LinkLabel), new PropertyMetadata("http://dravoto.com"));
	}
}
