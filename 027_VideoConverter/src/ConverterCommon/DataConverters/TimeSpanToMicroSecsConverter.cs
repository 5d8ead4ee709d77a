using System;

namespace ConverterCommon.DataConverters
{
    public static class TimeSpanToMicroSecsConverter
    {
        /// <summary>
        /// A tick is 100 ns, so ticks / 10 are microseconds.
        /// </summary>
        public static long Convert(this TimeSpan time)
        {
            return time.Ticks / 10;
        }
    }
}
