/*
 * Forwards push notification show, click and close events to a real-time events service. Send maps
 * each to an action name, BuildEvent fills a RealtimeEvent with the fixed application name plus
 * this sender's country and user, and SendEvent posts it as JSON. Each post runs unawaited and is
 * kept in a lock-guarded list from its start until its continuation removes it. The endpoint is
 * chosen once at construction from the environment.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Analytics.Events.ProductUpdater;
using Common.Tools;
using Newtonsoft.Json;

namespace Analytics.RealtimeDiagnostics
{
    public class RealtimeEventsSender : IAnalyticsSender
    {
        readonly HttpClient _httpClient;
        readonly string _country;
        readonly string _userId;
        readonly Uri _baseAddress;
        readonly Uri _stagingApiEndpoit = new Uri("http://staging-analytics.example/api/v1.0/RealTimeEvents/");
        readonly Uri _productionApiEndpoit = new Uri("https://analytics.example/api/v1.0/RealTimeEvents/");
        /// <summary>
        /// Guards _runningRequests, because continuations that remove tasks can run on thread-pool
        /// threads while new sends are adding them.
        /// </summary>
        readonly object _locker = new object();
        readonly List<Task> _runningRequests = new List<Task>();

        public RealtimeEventsSender(HttpClient httpClient, string country, string userId, IEnvironmentProvider environmentProvider)
        {
            _httpClient = httpClient;
            _baseAddress = GetBaseAddress(environmentProvider);
            _country = country;
            _userId = userId;
        }

        /// <summary>
        /// The three notification types differ only in the action string; for example, a
        /// PushNotificationClick becomes action "click" with the event's own id and variant.
        /// </summary>
        public bool Send(IEvent @event, long elapsed)
        {
            switch (@event)
            {
                case PushNotificationShow e:
                    SendEvent(BuildEvent(e.Id, "show", e.Variant));
                    break;

                case PushNotificationClick e:
                    SendEvent(BuildEvent(e.Id, "click", e.Variant));
                    break;

                case PushNotificationClose e:
                    SendEvent(BuildEvent(e.Id, "close", e.Variant));
                    break;

                default:
                    // Event is not supported
                    return false;
            }

            // Event was sent
            return true;
        }

        RealtimeEvent BuildEvent(string id, string action, string variant)
        {
            // Every property is marked Required.Always, so a null id or variant makes
            // serialization in SendEvent throw before any request starts.
            return new RealtimeEvent {
                Id = id,
                Variant = variant,
                Action = action,
                Application = "product-updater",
                Country = _country,
                UserId = _userId
            };
        }

        void SendEvent(RealtimeEvent @event)
        {
            var data = new StringContent(JsonConvert.SerializeObject(@event), Encoding.UTF8, "application/json");
            var runningRequestTask = _httpClient.PostAsync(_baseAddress.AbsoluteUri, data);

            // The task is added before the continuation is attached, so its removal always comes
            // after its addition, even if the request has already finished.
            AddRunningRequest(runningRequestTask);

            runningRequestTask.ContinueWith(task =>
            {
                var isFaulted = task.IsFaulted;

                RemoveRunningRequest(runningRequestTask);
            });
        }

        void AddRunningRequest(Task task)
        {
            lock (_locker)
            {
                _runningRequests.Add(task);
            }
        }

        void RemoveRunningRequest(Task result)
        {
            lock (_locker)
            {
                // Contains is checked first, so a task that is not in the list is simply ignored.
                if (_runningRequests.Contains(result))
                {
                    _runningRequests.Remove(result);
                }
            }
        }

        Uri GetBaseAddress(IEnvironmentProvider environmentProvider)
        {
            // Anything other than Staging selects production.
            return environmentProvider.GetEnvironment() != ApplicationEnvironment.Staging ? _productionApiEndpoit : _stagingApiEndpoit;
        }
    }

    public class RealtimeEvent
    {
        [JsonProperty(Required = Required.Always)]
        public string UserId { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Action { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Application { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Country { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Variant { get; set; }
    }
}
