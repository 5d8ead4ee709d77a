/*
 * A BaseCustomWindow subclass that adds three dependency properties for a popup: a closing delay,
 * an application icon and header content. Each property takes its default from its registration
 * metadata.
 */
using System;
using System.Drawing;
using System.Windows;

using Visibility = System.Windows.Visibility;

namespace Dravoto.CustomControls
{
	public class PopupMessage : BaseCustomWindow
	{
		/// <summary>
		/// TimeSpan(0, 0, 3) is zero hours, zero minutes and three seconds; it is the ClosingTime
		/// default.
		/// </summary>
		static readonly TimeSpan DefaultClosingTime = new TimeSpan(0, 0, 3);

		public static readonly DependencyProperty ClosingTimeProperty = DependencyProperty.Register("ClosingTime",
		 typeof(TimeSpan), typeof(PopupMessage), new PropertyMetadata(DefaultClosingTime));

		public TimeSpan ClosingTime
		{
			get { return (TimeSpan)GetValue(ClosingTimeProperty); }
			set { SetValue(ClosingTimeProperty, value); }
		}

		/// <summary>
		/// The icon is typed as System.Drawing.Bitmap, not a WPF ImageSource, so showing it in WPF
		/// needs a conversion.
		/// </summary>
		public static readonly DependencyProperty ApplicationIconProperty = DependencyProperty.Register("ApplicationIcon",
		 typeof(Bitmap), typeof(PopupMessage), new PropertyMetadata(null));
		public Bitmap ApplicationIcon
		{
			get { return (Bitmap)GetValue(ApplicationIconProperty); }
			set { SetValue(ApplicationIconProperty, value); }
		}

		/// <summary>
		/// Typed as object, so a string or any element can be the header; the default is null.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header",
		  typeof(object), typeof(PopupMessage), new PropertyMetadata(null));
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
	}
}
