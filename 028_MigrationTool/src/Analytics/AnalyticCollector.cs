/*
 * Turns an application event into a tracking request. The event's mapped function builds its
 * parameters, the fixed required parameters are placed in front, and the escaped result is posted
 * as UTF-8 bytes through the web client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MigrationTool.Analytics.Parameters;
using MigrationTool.Analytics.WebClient;
using MigrationTool.Providers;

namespace MigrationTool.Analytics
{
    public class AnalyticCollector : IAnalyticCollector
    {
        public delegate IParameter ParamsFunc(params object[] parameters);
        protected IDictionary<ApplicationEvents, ParamsFunc> MappingWithParams { get; set; }
        private readonly IWebClient _sender;
        private readonly IParameter _requiredParams;

        public AnalyticCollector(IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams, IParameter requiredParams, IWebClient sender)
        {
            _requiredParams = requiredParams;
            _sender = sender;
            MappingWithParams = mappingWithParams;
        }

        public void Send(ApplicationEvents eventName, params object[] parameters)
        {

            // An event with no entry in the mapping throws NotSupportedException before anything
            // is built or sent.
            if (!MappingWithParams.ContainsKey(eventName))
            {
                throw new NotSupportedException();
            }

            var @event = MappingWithParams[eventName].Invoke(parameters);
            SendInternal(@event);
        }

        private void SendInternal(IParameter parameters)
        {
            // Required parameters come first and the event's come after, joined by '&'; parts that
            // write nothing are dropped by ParameterSet.
            var requestString = _requiredParams.Add(parameters).GetEscapedString();
            var dataToSend = Encoding.UTF8.GetBytes(requestString);
            _sender.Post(dataToSend);
        }
    }
}
