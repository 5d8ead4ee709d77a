using System;
using System.Linq;
using System.Windows;
using Common;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using NLog;
using VideoConverter.Views;
using WelroTo;

namespace VideoConverter.ViewModels.EditViewModels
{
	/// <summary>
	/// View model for the video edit dialog: it plays the track's file (its cuts left out) in VideoEditViewManage
	/// from the row's position, with the track's chosen audio track, and cuts the selection marked on it. OK keeps
	/// the cuts and the position the player reached; Cancel keeps the opening ones.
	/// </summary>
	public class VideoEditViewModel : EditViewModel
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private VideoTrack _track;
		private VideoEditView _videoEditView;
		private DeleteInterval _startDeleteInterval;
		private TimeSpan _startDuration;

		public string Title { get; private set; }

		/// <summary>
		/// How many scene searches the editor started (its context menu resets the count).
		/// </summary>
		public int SearchCount { get; private set; }

		/// <summary>
		/// The selection to cut, in the time the player shows.
		/// </summary>
		public TimeSpan CutStart { get; set; }

		public TimeSpan CutEnd { get; set; }

		/// <summary>
		/// Runs the dialog modally. True when it was closed with OK; false on Cancel (the cuts made are undone),
		/// after an error, or when the track has no opened file to play.
		/// </summary>
		public bool Edit(VideoTrack track)
		{
			if (track.MediaSource == null)
			{
				return false;
			}

			_track = track;
			_startDeleteInterval = track.DeleteInterval;
			_startDuration = track.Duration;
			track.MediaSource.SetDeleteInterval(track.DeleteInterval);
			CreateWindow();
			_videoEditView._viewEditViewManage.IsSourceReadyToOpen = true;
			ShowWindow(_videoEditView, _logger);

			SaveWindowParams();
			SearchCount = _videoEditView._viewEditViewManage.SearchCount;
			bool ok = _videoEditView.DialogResult == true;
			if (ok && _videoEditView.Player != null)
			{
				CurrentTime = _videoEditView.Player.CurrentTime;
			}
			_videoEditView = null;
			if (!ok)
			{
				track.DeleteInterval = _startDeleteInterval;
				track.Duration = _startDuration;
				track.MediaSource.SetDeleteInterval(_startDeleteInterval);
			}
			else if (track.DeleteInterval != _startDeleteInterval)
			{
				track.IsEdited = true;
			}
			return ok;
		}

		/// <summary>
		/// Cuts the marked selection out of the track; the selection closes at its start.
		/// </summary>
		public void CutSelection()
		{
			if (CutEnd <= CutStart)
			{
				return;
			}
			_track.Cut(CutStart, CutEnd);
			CutEnd = CutStart;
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
			CloseWindow(_videoEditView, true);
		}

		protected override void Cancel()
		{
			CloseWindow(_videoEditView, false);
		}

		private void CreateWindow()
		{
			Title = _track.Title;
			_videoEditView = new VideoEditView();
			PlaceWindow(_videoEditView, _track.MediaSource);
			// The player's audio index counts the file's own audio tracks, which come first in the track's list;
			// an added audio file or "no audio" leaves the file's default track playing.
			_videoEditView.AudioIndex = _track.CollectionAudioProps.ElementAtOrDefault(_track.CurrentAudioIndex) is FormatCodecAudio ? _track.CurrentAudioIndex : -1;
		}

		/// <summary>
		/// Keeps the window's bounds (the restored ones when maximized) and the player's volume for the next
		/// editor.
		/// </summary>
		private void SaveWindowParams()
		{
			SaveWindowBounds(_videoEditView);
			Volume = _videoEditView.Volume;
			Mute = _videoEditView.Mute;
		}
	}
}
