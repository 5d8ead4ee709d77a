/*
 * Re-raises a routed click as the plain StarButtonClicked event, with the control itself as sender
 * and empty arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Point = System.Windows.Point;

namespace Dravoto.CustomControls
{
	/// <summary>
	/// Interaction logic for StarButton.xaml
	/// </summary>
	public partial class StarButton
	{
		public event EventHandler StarButtonClicked;

		public StarButton()
		{
			InitializeComponent();
		}

		#region Event handlers

		private void OnStarButtonClicked(object sender, RoutedEventArgs e)
		{
			// The local copy stops an unsubscribe between the null check and the call from causing
			// a null reference.
			var handler = StarButtonClicked;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		#endregion
	}
}
