using System;

namespace ConverterCommon.DataConverters
{
    public static class MicroSecsToTimeSpanConverter
    {
        public static TimeSpan Convert(this long microSecs)
        {
            return TimeSpan.FromTicks(microSecs * 10);
        }
    }
}
