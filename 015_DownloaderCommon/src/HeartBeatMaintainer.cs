/*
 * Periodically sends an HTTP request to a configured URL and logs the status code it gets back.
 * After Start, the timer fires every HeartBeatInterval until Stop is called. On each tick a
 * request with the configured method and body is built and sent through one shared HttpClient.
 */
using System;
using System.Net.Http;
using System.Timers;
using NLog;
using Timer = System.Timers.Timer;

namespace DownloaderCommon
{
    internal class HeartBeatMaintainer
    {
        private readonly AlvaLin.HeartBeatInfo _heartBeatInfo;
        private readonly Timer _heartBeatTimer;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly HttpClient _httpClient;

        public HeartBeatMaintainer(AlvaLin.HeartBeatInfo heartBeatInfo)
        {
            _heartBeatInfo = heartBeatInfo;
            // System.Timers.Timer repeats by default and raises Elapsed on thread-pool threads, so
            // ticks can overlap when a request takes longer than the interval.
            _heartBeatTimer = new Timer(_heartBeatInfo.HeartBeatInterval.TotalMilliseconds);
            _heartBeatTimer.Elapsed += Defibrillation;
            
            // Each request is abandoned after ten seconds.
            _httpClient = new HttpClient {Timeout = TimeSpan.FromSeconds(10)};
        }

        private void Defibrillation(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // A new HttpRequestMessage is built on every tick because one message can be sent only
            // once.
            var request = new HttpRequestMessage
            {
                RequestUri = _heartBeatInfo.HeartBeatUrl,
                Method = _heartBeatInfo.HttpRequestMethod,
                Content = new StringContent(_heartBeatInfo.HeartBeatData)
            };

            // The tick blocks its thread until the response arrives or the timeout ends.
            var response = _httpClient.SendAsync(request).Result;

            Logger.Info($"HeartBeat defibrilation | {response.StatusCode} | {_heartBeatInfo.HeartBeatUrl}");
        }

        public void Start()
        {
            Logger.Info("HeartBeat defibrilation was activated");
            _heartBeatTimer.Start();
        }

        public void Stop()
        {
            Logger.Info("HeartBeat defibrilation was deactivated");
            _heartBeatTimer.Stop();
        }
    }
}
