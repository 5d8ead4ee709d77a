using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Analytics.Funnels
{
    /// <summary>
    /// Collects funnel records and posts them as one JSON array once the batch is full or a record
    /// asks to be sent right now.
    /// </summary>
    public class AccumulativeHttpSender
    {
        private readonly HttpClient _httpClient;
        private readonly Uri _endpoint;
        private readonly int _batchSize;
        private readonly List<FunnelEvent> _events = new List<FunnelEvent>();
        private readonly object _locker = new object();

        public AccumulativeHttpSender(HttpClient httpClient, Uri endpoint, int batchSize)
        {
            _httpClient = httpClient;
            _endpoint = endpoint;
            _batchSize = batchSize;
        }

        public void Send(FunnelEvent @event, bool sendRightNow, bool sendSynchronously)
        {
            FunnelEvent[] batch;
            lock (_locker)
            {
                _events.Add(@event);
                if (!sendRightNow && _events.Count < _batchSize)
                {
                    return;
                }

                batch = _events.ToArray();
                _events.Clear();
            }

            var content = new StringContent(JsonConvert.SerializeObject(batch), Encoding.UTF8, "application/json");
            var request = _httpClient.PostAsync(_endpoint, content);
            if (sendSynchronously)
            {
                try
                {
                    request.Wait();
                }
                catch (AggregateException)
                {
                }
            }
            else
            {
                request.ContinueWith(task => { var isFaulted = task.IsFaulted; });
            }
        }
    }
}
