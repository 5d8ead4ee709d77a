/*
 * Sends feedback and records popup events through injected services. The endpoint is chosen once,
 * at construction, from the current environment. SendFeedback builds the body with the shared
 * message builder and posts it. It raises the sent analytics event only after the post returns.
 * Showing the popup both logs an event and bumps a persisted counter in the options.
 */
using System;
using System.Net;
using Analytics;
using Analytics.Events.FVC;
using Common.Interfaces;
using Common.Models;
using Common.Tools;
using ConverterCommon.Models;
using NLog;

namespace Feedback.Models
{
    public class FeedbackModel : IFeedbackModel
    {
        private readonly IWebClient _client;
        private readonly IOptions _options;
        private readonly string _uri;
        private readonly FeedbackMessageBuilder _messageBuilder;
        private readonly IAnalytics _eventAnalytics;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public FeedbackModel(IWebClient client, IOptions options, FeedbackMessageBuilder messageBuilder, IAnalytics eventAnalytics, IEnvironmentProvider environmentProvider)
        {
            _client = client;
            _options = options;
            _messageBuilder = messageBuilder;
            _eventAnalytics = eventAnalytics;
            // Any environment other than Production posts to the staging endpoint.
            _uri = environmentProvider.GetEnvironment() == ApplicationEnvironment.Production ? "http://feedback.example/feedback.php" : "http://staging-feedback.example/feedback.php";
        }

        public void SendFeedback(int rate, string comment)
        {
            try
            {
                // Close disposes the returned response immediately, because the response content
                // is not read.
                _client.Post(new Uri(_uri), _messageBuilder.With(rate, comment).Build(), false).Close();
                // Reached only if the post did not throw, so failed sends are never counted as
                // sent.
                _eventAnalytics.HandleEvent(new FeedbackSentEvent(rate));
            }
            catch (WebException ex)
            {
                // Only WebException is swallowed. Other exceptions, such as from serialization,
                // propagate to the caller.
                _logger.Error($"Failed to send feedback to server, see exception: {ex}");
            }
        }

        public void OnPopupShown()
        {
            _eventAnalytics.HandleEvent(new FeedbackBannerShownEvent());
            // Counts every display of the popup, including ones the user closes without rating.
            _options.FeedbackAlreadyShownTimes++;
        }

        public void OnPopupClose()
        {
            _eventAnalytics.HandleEvent(new FeedbackBannerClosedEvent());
        }
    }

    public interface IFeedbackModel
    {
        void SendFeedback(int rate, string comment);

        void OnPopupShown();

        void OnPopupClose();
    }
}
