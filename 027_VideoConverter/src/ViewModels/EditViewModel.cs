using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Common;
using FMMediaSourceLib;
using NLog;
using VideoConverter.Commands;
using VideoConverter.Views;

namespace VideoConverter.ViewModels
{
	/// <summary>
	/// Base of the track editors: the preview stream, the OK/Cancel commands, and the player settings and
	/// editor window bounds that are kept from one editor session to the next.
	/// </summary>
	public abstract class EditViewModel : ViewModelBase, IDisposable
	{
		protected const int PlayerDefaultWidth = 640;
		protected const int PlayerDefaultHeight = 480;

		private DelegateCommand _okCommand;
		private DelegateCommand _cancelCommand;

		public TimeSpan CurrentTime { get; set; }

		public bool MustUpdateImage { get; set; }

		protected MediaSourceStreams PMsStreams { get; set; }

		protected static byte Volume { get; set; } = 100;

		protected static bool Mute { get; set; }

		protected static int Width { get; set; } = 800;

		protected static int Height { get; set; } = 600;

		protected static int MinWidth { get; } = PlayerDefaultWidth;

		protected static int MinHeight { get; } = PlayerDefaultHeight;

		protected static int Top { get; set; } = -1;

		protected static int Left { get; set; } = -1;

		protected static bool Maximized { get; set; }

		protected static int PlayerWidth { get; set; } = PlayerDefaultWidth;

		protected static int PlayerHeight { get; set; } = PlayerDefaultHeight;

		protected static ObservableCollection<string> EditLastBrowseImageFileName { get; set; } = new ObservableCollection<string>();

		protected static bool IsVisualizationAlreadyShown { get; set; }

		public ICommand OkCommand
		{
			get { return _okCommand ?? (_okCommand = new DelegateCommand(Ok)); }
		}

		public ICommand CancelCommand
		{
			get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel)); }
		}

		protected abstract void Ok();

		protected abstract void Cancel();

		public abstract bool SetSize(int width, int height);

		public abstract void Dispose();

		/// <summary>
		/// Sets up the editor's host window over the main window as the last editor was left: the player's
		/// volume, the bounds (50 pixels in from the main window the first time) and the maximized state.
		/// </summary>
		protected void PlaceWindow(EditView view, MediaSource source)
		{
			view.Owner = MainView._MainView;
			view.StartTime = CurrentTime;
			view.DataContext = this;
			view.Source = source;
			view.Volume = Volume;
			view.Mute = Mute;
			view.Width = Width;
			view.Height = Height;
			view.MinWidth = MinWidth;
			view.MinHeight = MinHeight;
			if (Top != -1 && Left != -1)
			{
				view.Top = Top;
				view.Left = Left;
			}
			else
			{
				view.Top = MainView._MainView.Top + 50;
				view.Left = MainView._MainView.Left + 50;
			}
			view.WindowState = Maximized ? WindowState.Maximized : WindowState.Normal;
		}

		/// <summary>
		/// Shows the editor; a failure inside it is shown and logged, and the caller goes on to its OK or
		/// cancel handling, so the window settings and track are put back in a consistent state.
		/// </summary>
		protected static void ShowWindow(EditView view, Logger logger)
		{
			try
			{
				view.ShowDialog();
			}
			catch (Exception ex)
			{
				DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);
				logger.ErrorException("Edit() exception: ", ex);
			}
		}

		/// <summary>
		/// Keeps the window's bounds for the next editor: when it is maximized, the restored ones, so that the
		/// next open in normal state gets a usable size.
		/// </summary>
		protected static void SaveWindowBounds(EditView view)
		{
			Maximized = view.WindowState == WindowState.Maximized;
			Width = Maximized ? view.LastRestoredWidth : (int)view.Width;
			Height = Maximized ? view.LastRestoredHeight : (int)view.Height;
			Top = Maximized ? view.LastRestoredTop : (int)view.Top;
			Left = Maximized ? view.LastRestoredLeft : (int)view.Left;
		}

		/// <summary>
		/// OK and Cancel close the host window with their result.
		/// </summary>
		protected static void CloseWindow(EditView view, bool ok)
		{
			view.Focus();
			if (!ok)
			{
				view.RealCancel = true;
			}
			view.DialogResult = ok;
		}
	}
}
