using System;
using System.Linq;
using System.Windows;
using Common;
using ConverterCommon.Models.Tracks;
using NLog;
using VideoConverter.Views;
using WelroTo;

namespace VideoConverter.ViewModels.EditViewModels
{
	/// <summary>
	/// View model for the video edit dialog: it plays the track's file in VideoEditViewManage from the row's
	/// position, with the track's chosen audio track. OK keeps the position the player reached; Cancel keeps
	/// the opening one.
	/// </summary>
	public class VideoEditViewModel : EditViewModel
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private VideoTrack _track;
		private VideoEditView _videoEditView;

		public string Title { get; private set; }

		/// <summary>
		/// How many scene searches the editor started (its context menu resets the count).
		/// </summary>
		public int SearchCount { get; private set; }

		/// <summary>
		/// Runs the dialog modally. True when it was closed with OK; false on Cancel, after an error, or when
		/// the track has no opened file to play.
		/// </summary>
		public bool Edit(VideoTrack track)
		{
			if (track.MediaSource == null)
			{
				return false;
			}

			_track = track;
			CreateWindow();
			_videoEditView._viewEditViewManage.IsSourceReadyToOpen = true;
			try
			{
				_videoEditView.ShowDialog();
			}
			catch (Exception ex)
			{
				DravotoDialog.Show(QuavaLia.MsgTitlePlayerError, QuavaLia.MsgTextPlayerWillBeClosed);
				_logger.ErrorException("Edit() exception: ", ex);
			}

			SaveWindowParams();
			SearchCount = _videoEditView._viewEditViewManage.SearchCount;
			bool ok = _videoEditView.DialogResult == true;
			if (ok && _videoEditView.Player != null)
			{
				CurrentTime = _videoEditView.Player.CurrentTime;
			}
			_videoEditView = null;
			return ok;
		}

		/// <summary>
		/// The editor's player takes its frame size itself: the track's source is not resized.
		/// </summary>
		public override bool SetSize(int width, int height)
		{
			return false;
		}

		public override void Dispose()
		{
			_track = null;
		}

		protected override void Ok()
		{
			_videoEditView.Focus();
			_videoEditView.DialogResult = true;
		}

		protected override void Cancel()
		{
			_videoEditView.Focus();
			_videoEditView.RealCancel = true;
			_videoEditView.DialogResult = false;
		}

		private void CreateWindow()
		{
			Title = _track.Title;
			_videoEditView = new VideoEditView();
			_videoEditView.Owner = MainView._MainView;
			_videoEditView.StartTime = CurrentTime;
			_videoEditView.DataContext = this;
			_videoEditView.Source = _track.MediaSource;
			// The player's audio index counts the file's own audio tracks, which come first in the track's list;
			// an added audio file or "no audio" leaves the file's default track playing.
			_videoEditView.AudioIndex = _track.CollectionAudioProps.ElementAtOrDefault(_track.CurrentAudioIndex) is FormatCodecAudio ? _track.CurrentAudioIndex : -1;
			_videoEditView.Volume = Volume;
			_videoEditView.Mute = Mute;
			_videoEditView.Width = Width;
			_videoEditView.Height = Height;
			_videoEditView.MinWidth = MinWidth;
			_videoEditView.MinHeight = MinHeight;
			if (Top != -1 && Left != -1)
			{
				_videoEditView.Top = Top;
				_videoEditView.Left = Left;
			}
			else
			{
				_videoEditView.Top = MainView._MainView.Top + 50;
				_videoEditView.Left = MainView._MainView.Left + 50;
			}
			_videoEditView.WindowState = Maximized ? WindowState.Maximized : WindowState.Normal;
		}

		/// <summary>
		/// Keeps the window's bounds (the restored ones when maximized) and the player's volume for the next
		/// editor.
		/// </summary>
		private void SaveWindowParams()
		{
			Maximized = _videoEditView.WindowState == WindowState.Maximized;
			Width = Maximized ? _videoEditView.LastRestoredWidth : (int)_videoEditView.Width;
			Height = Maximized ? _videoEditView.LastRestoredHeight : (int)_videoEditView.Height;
			Top = Maximized ? _videoEditView.LastRestoredTop : (int)_videoEditView.Top;
			Left = Maximized ? _videoEditView.LastRestoredLeft : (int)_videoEditView.Left;
			Volume = _videoEditView.Volume;
			Mute = _videoEditView.Mute;
		}
	}
}
