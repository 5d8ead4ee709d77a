using System;

namespace ConverterCommon.DataConverters
{
    public static class TimeSpanToStringConverter
    {
        /// <summary>
        /// "h:mm:ss", with ".fff" milliseconds when includeMs.
        /// </summary>
        public static string Convert(TimeSpan time, bool includeMs = true)
        {
            string result = string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            return includeMs ? result + "." + time.Milliseconds.ToString("000") : result;
        }
    }
}
