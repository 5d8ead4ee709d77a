using System;

namespace AlvaLin
{
    /// <summary>
    /// An HLS (m3u8) quality: what its stream carries ("VideoWithAudio", ...).
    /// </summary>
    [Serializable]
    public class HlsInfo
    {
        public string MediaType;
    }
}
