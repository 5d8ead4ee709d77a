using System.Collections.Generic;

namespace VideoConverter.Models.DownloadURL
{
    public partial class URLPlayListTrack
    {
        private bool _propertiesFilled;

        /// <summary> The playlist's videos. </summary>
        public List<URLTrack> VideoTracks { get; set; }

        public override bool IsPlaylistTrack
        {
            get { return true; }
        }
    }
}
