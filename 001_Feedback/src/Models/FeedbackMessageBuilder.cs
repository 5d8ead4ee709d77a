/*
 * Turns a rating and comment, plus fixed per-install data, into the UTF-8 JSON body posted by
 * FeedbackModel. The fixed data is set once in the constructor. Each With call then overwrites the
 * rating and comment on the same instance, so a shared builder carries only the most recent
 * submission.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Feedback.Models
{
    public class FeedbackMessageBuilder
    {
        public FeedbackMessageBuilder(Guid guid, string application, string appVersion,
                                        Dictionary<string, string> experiments)
        {
            _appVersion = appVersion;
            _guid = guid;
            _application = application;
            _experiments = experiments;
        }

        /// <summary>
        /// Mutates and returns this same instance, not a copy, so calls like With(4, "ok").Build()
        /// chain.
        /// </summary>
        public FeedbackMessageBuilder With(int rate, string comment)
        {
            _rate = rate;
            _comment = comment;
            return this;
        }

        public byte[] Build()
        {
            // The anonymous type fixes the lowercase JSON keys the server receives. For example,
            // rate 4 produces "rate":4, and the Guid is written as a string.
            var message = JsonConvert.SerializeObject(new
            {
                guid = _guid,
                rate = _rate,
                comment = _comment,
                app = _application,
                version = _appVersion,
                experiments = _experiments
            });
            return Encoding.UTF8.GetBytes(message);
        }

        private readonly string _appVersion;
        private readonly Guid _guid;
        private int _rate;
        private string _comment;
        private readonly string _application;
        private readonly Dictionary<string, string> _experiments;
    }
}
