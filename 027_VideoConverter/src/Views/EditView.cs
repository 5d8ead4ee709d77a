using System;
using System.Windows;
using System.Windows.Data;
using FMMediaSourceLib;

namespace VideoConverter.Views
{
	/// <summary>
	/// Host window of a track editor, shown as a dialog by the editor's view model. It keeps the player
	/// settings that its editor window reads and writes, and shows that window over itself.
	/// </summary>
	public abstract class EditView : Window
	{
		private bool _closing;

		public event Func<bool> CheckIfStateStart;

		public TimeSpan StartTime { get; set; }

		public MediaSource Source { get; set; }

		public bool Mute { get; set; }

		public byte Volume { get; set; }

		public int AudioIndex { get; set; }

		public bool RealClose { get; set; }

		public bool RealCancel { get; set; }

		public int LastRestoredWidth => (int)RestoreBounds.Width;

		public int LastRestoredHeight => (int)RestoreBounds.Height;

		public int LastRestoredTop => (int)RestoreBounds.Top;

		public int LastRestoredLeft => (int)RestoreBounds.Left;

		/// <summary>
		/// Once the window is closing, the result stays: the editor window, closed with it, sets a cancel on
		/// every close.
		/// </summary>
		public new bool? DialogResult
		{
			get { return base.DialogResult; }
			set
			{
				if (!_closing)
					base.DialogResult = value;
			}
		}

		protected abstract Window Manage { get; }

		protected EditView()
		{
			SetBinding(TitleProperty, new Binding("Title"));
			Loaded += (s, e) =>
			{
				Manage.Owner = this;
				Manage.DataContext = DataContext;
				Manage.ShowInTaskbar = false;
				FollowHost();
				Manage.Show();
			};
			LocationChanged += (s, e) => FollowHost();
			SizeChanged += (s, e) => FollowHost();
			StateChanged += (s, e) => FollowHost();
		}

		/// <summary>
		/// The player closed (it failed to open or was closed): the editor closes as cancelled, once the
		/// player's event has returned.
		/// </summary>
		public void DelayedClose()
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (!_closing)
				{
					RealClose = true;
					DialogResult = false;
				}
			}));
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			_closing = !e.Cancel;
		}

		private void FollowHost()
		{
			if (!IsLoaded || WindowState == WindowState.Minimized)
				return;
			Manage.WindowState = WindowState;
			if (WindowState == WindowState.Normal)
			{
				Manage.Left = Left;
				Manage.Top = Top;
				Manage.Width = ActualWidth;
				Manage.Height = ActualHeight;
			}
		}
	}
}
