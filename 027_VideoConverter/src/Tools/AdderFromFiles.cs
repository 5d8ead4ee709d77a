using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels;

namespace VideoConverter.Tools
{
	/// <summary>
	/// Adds the files and addresses the user drops or pastes: the pictures as one slideshow, an address as a URL track,
	/// any other file as a video track, or as an audio track when it has no video. Text is taken a line at a time, quotes
	/// around a path dropped; what is no path or doesn't open is skipped.
	/// </summary>
	public class AdderFromFiles : AdderBase
	{
		public void AddFiles(IEnumerable<string> paths, Action<Track> trackOpened, Action<SlideShowTrack> photoProjectOpened,
			Action<URLTrackBase> urlOpened, ParseManager parseManager)
		{
			var photos = new List<string>();
			foreach (var path in paths.Where(p => p != null).SelectMany(p => p.Split('\r', '\n')).Select(p => p.Trim().Trim('"')).Where(p => p.Length > 0))
			{
				Uri uri;
				if (Uri.TryCreate(path, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				{
					parseManager.Parse(path, Options.Instance.UseCUDA, urlOpened);
				}
				else if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				{
					continue;
				}
				else if (MainViewModel.PhotoExtensions.Contains(Path.GetExtension(path).TrimStart('.').ToUpperInvariant()))
				{
					photos.Add(path);
				}
				else
				{
					MediaSource source = new MediaSourceFile();
					if (source.Open(path) != 0)
						continue;
					Track track;
					if (source.GetTrackCodecFormat(FM_TRACK_TYPE.FM_TRACK_VIDEO, 0) is WelroTo.FormatCodecVideo)
						track = new VideoTrack { FileName = path };
					else
						track = new AudioTrack { FileName = path };
					AdderFromWorkingProject.SetMediaSource(track, source);
					track.Title = Path.GetFileNameWithoutExtension(path);
					trackOpened(track);
				}
			}

			var slideShow = new SlideShowTrack { Title = QuavaLia.PhotoSlideshow };
			List<string> errorFileNames;
			slideShow.AddPhotos(photos, out errorFileNames);
			if (slideShow.ImageFileNameList.Count > 0)
				photoProjectOpened(slideShow);
		}
	}
}
