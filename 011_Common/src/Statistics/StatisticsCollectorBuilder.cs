using System;

namespace Common.Statistics
{
    /// <summary>
    /// Builds a statistics message of the user; SendMessage writes it to the program's statistic log under the sender's channel.
    /// </summary>
    public class StatisticsCollectorBuilder
    {
        private readonly Guid _userId;
        private string _sender;
        private string _message;

        public StatisticsCollectorBuilder(Guid userId)
        {
            _userId = userId;
        }

        public StatisticsCollectorBuilder WithStatisticsSender(string sender)
        {
            _sender = sender;
            return this;
        }

        /// <summary>
        /// The advertised pack and how many times its banner has been shown.
        /// </summary>
        public StatisticsCollectorBuilder SetAdvertisingFields(string packName, int alreadyShownTimes)
        {
            _message = packName + ": " + alreadyShownTimes;
            return this;
        }

        public StatisticsCollectorBuilder GetCollector()
        {
            return this;
        }

        public void SendMessage()
        {
            StatisticLog.LogValues(_sender, _userId + " " + _message);
        }
    }
}
