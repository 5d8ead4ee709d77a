using System;
using System.Net.Http;

namespace AlvaLin
{
    /// <summary>
    /// Where and how often a download keeps its session alive.
    /// </summary>
    public class HeartBeatInfo
    {
        public TimeSpan HeartBeatInterval { get; set; }
        public Uri HeartBeatUrl { get; set; }
        public HttpMethod HttpRequestMethod { get; set; }
        public string HeartBeatData { get; set; }
    }
}
