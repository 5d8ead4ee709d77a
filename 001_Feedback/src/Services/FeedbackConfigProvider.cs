/*
 * Reads the feedback on/off switch from a JSON string once, at construction, and exposes it as a
 * read-only flag. A JSON document without the required field is treated as disabled instead of
 * failing. Also holds a task-starting abstraction that runs actions on the thread pool.
 */
using System;
using System.Threading.Tasks;
using Feedback.Models;
using Newtonsoft.Json;

namespace Feedback.Services
{
    public class FeedbackConfigProvider : IFeedbackConfigProvider
    {
        public FeedbackConfigProvider(string configJson)
        {
            try
            {
                var config = JsonConvert.DeserializeObject<FeedbackConfigModel>(configJson);
                // The input "null" deserializes to a null config, so the null checks here turn it
                // into false.
                IsFeedbackEnabled = config?.IsFeedbackEnabled ?? false;
            }
            catch (JsonSerializationException)
            {
                // Raised when "Enabled" is missing or has the wrong type, because of
                // Required.Always on the model.
                IsFeedbackEnabled = false;
            }
        }

        public bool IsFeedbackEnabled { get; }
    }

    public class FeedbackTaskFactory : ITaskFactory
    {
        public void StartNew(Action action)
        {
            // The started task is not returned, so the caller cannot await it or observe its
            // exceptions.
            Task.Factory.StartNew(action);
        }
    }

    public interface IFeedbackConfigProvider
    {
        /// <summary>
        /// Returns a value representing whether feedback popup should be shown
        /// </summary>
        bool IsFeedbackEnabled { get; }
    }

    public interface ITaskFactory
    {
        void StartNew(Action action);
    }
}
