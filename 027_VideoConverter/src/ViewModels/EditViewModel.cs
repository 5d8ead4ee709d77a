using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using FMMediaSourceLib;
using VideoConverter.Commands;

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
	}
}
