using VideoConverter.Models.DownloadURL;

namespace VideoConverter.ViewModels.TrackViewModels
{
    public partial class URLPlaylistTrackViewModel
    {
        private new URLPlayListTrack _track;
    }
}
