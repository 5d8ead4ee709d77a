// Stand-in beside YoutubeLoginFlow: the sign-in gives no cookie, so there is no signed-in track information to fetch.
using VideoConverter.Models;

namespace VideoConverter.Services
{
    public class YoutubeTrackUpdater
    {
        public void UpdateYoutubeTracksInfo(string cookie, BDSettings settings)
        {
        }
    }
}
