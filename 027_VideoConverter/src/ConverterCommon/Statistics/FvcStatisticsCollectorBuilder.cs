using System;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Statistics
{
    /// <summary>
    /// Builds the statistics message of a conversion; SendMessage writes it to the program's statistic log.
    /// </summary>
    public class FvcStatisticsCollectorBuilder
    {
        private string _sender;
        private string _message;

        public FvcStatisticsCollectorBuilder WithStatisticsSender(string sender)
        {
            _sender = sender;
            return this;
        }

        public FvcStatisticsCollectorBuilder SetConversionInfo(Guid id, Track track, string videoCodec, string audioCodec,
            StatisticFormatSettings format, IOptions options)
        {
            _message = id + ": " + track?.Title + " (" + track?.Duration + ") -> " + format + ", " + videoCodec + "/" + audioCodec;
            return this;
        }

        public FvcStatisticsCollectorBuilder SetGoldPackActivationThroughDonate(string key, double price)
        {
            _message = key + ": " + price.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return this;
        }

        public FvcStatisticsCollectorBuilder GetCollector()
        {
            return this;
        }

        public void SendMessage()
        {
            StatisticLog.LogValues(_sender, _message);
        }
    }
}
