using System;
using System.Collections.Generic;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using Monetization.Services;
using VideoConverter.ViewModels.ProgressTestLineViewModels;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// The lines of a progress window, one per row of the job, of the kind the row is.
    /// </summary>
    public static class TextLineViewModelFactory
    {
        public static List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList(ProcessManagerBase manager,
            bool isSuperSpeedPackApplicable, IOptions options, string format, Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics,
            IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
        {
            var lines = new List<ProgressTextLineViewModelBase>();
            var rows = manager.TrackManagers;
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                bool isLastOfKind = i == rows.Count - 1 || rows[i + 1].IsSubTrack != row.IsSubTrack || rows[i + 1].IsDownload != row.IsDownload;
                if (row.IsDownloadsList)
                    lines.Add(CreateDownloadsLine(format));
                else if (row.IsSubTrack)
                    lines.Add(CreateSubLine(format, isLastOfKind));
                else if (row.IsPlayList)
                    lines.Add(CreatePlayListLine(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer));
                else if (row.IsDownload)
                    lines.Add(CreateDownloadLine(row, isLastOfKind, format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics,
                        packRegistry, dravotoPlayer));
                else
                    lines.Add(new ProgressTextLineViewModel(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics,
                        packRegistry, dravotoPlayer));
            }
            return lines;
        }

        // one method per kind of line: a line type is loaded only when a row of its kind is there

        private static ProgressTextLineViewModelBase CreateDownloadsLine(string format)
        {
            return new DownloadsTextLineViewModel(format);
        }

        private static ProgressTextLineViewModelBase CreateSubLine(string format, bool isLastPart)
        {
            return new SubProgressTextLineViewModel(format, isLastPart);
        }

        private static ProgressTextLineViewModelBase CreatePlayListLine(string format, IOptions options, bool isSuperSpeedPackApplicable,
            Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
        {
            return new PlayListProgressTextLineViewModel(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry,
                dravotoPlayer);
        }

        private static ProgressTextLineViewModelBase CreateDownloadLine(ProcessManagerBase.TrackManager row, bool isLast, string format,
            IOptions options, bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics,
            IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
        {
            var site = (row.Track as URLTrackBase)?.LinkInfo?.m_siteID;
            var siteId = site == AlvaLin.SiteID.YOUTUBE_COM ? SiteID.Youtube : site == AlvaLin.SiteID.FACEBOOK_COM ? SiteID.Facebook : SiteID.NotSpecified;
            return new DownloadProgressTextLineViewModel(format, options, siteId, isLast, isSuperSpeedPackApplicable, isBindingsEnabled, analytics,
                packRegistry, dravotoPlayer);
        }
    }
}
