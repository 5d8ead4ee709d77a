/*
 * Sends media information for MediaInfoEvent instances. Send accepts only that event type, wraps
 * it with this sender's user, session and application, and posts it as JSON to the configured
 * endpoint without waiting for the response.
 */
using System;
using System.Net.Http;
using System.Text;
using Analytics.Events;
using Newtonsoft.Json;

namespace Analytics.Media
{
    public class MediaInfoSender : IAnalyticsSender
    {
        readonly HttpClient _httpClient;
        readonly string _userId;
        readonly string _sessionId;
        readonly string _application;
        readonly Uri _analyticEndpoint;

        public MediaInfoSender(HttpClient httpClient, string userId, string sessionId, string application, Uri analyticEndpoint)
        {
            _httpClient = httpClient;
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            _analyticEndpoint = analyticEndpoint;
        }

        /// <summary>
        /// Returns true once the post has been started, not when it succeeds, and false for every
        /// other event type.
        /// </summary>
        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case MediaInfoEvent e:
                    SendMediaInfo(e);
                    break;

                default:
                    return false;
            }

            return true;
        }

        void SendMediaInfo(IEvent @event)
        {
            var e = @event as MediaInfoEvent;
            var mediaInfoData = new MediaInfoData(_userId, _sessionId, e.FileId, _application, 1, e.Type, e.MediaInfo);
            var data = new ByteArrayContent(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(mediaInfoData)));

            // The post is not awaited, so a failed request does not change what Send returns.
            _httpClient.PostAsync(_analyticEndpoint.AbsoluteUri, data).ContinueWith(task => { var isFaulted = task.IsFaulted; });
        }
    }
}
