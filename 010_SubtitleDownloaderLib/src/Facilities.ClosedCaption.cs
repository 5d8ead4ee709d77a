using System;
using System.Globalization;

namespace SubtitleDownloaderLib
{
    partial class Facilities
    {
        /// <summary>
        /// Caption times are seconds with a decimal point, e.g. "12.345"; anything unreadable gives 0.
        /// </summary>
        public static int convertClosedCaptionTimeToMillisecs(string time)
        {
            double seconds;
            if (!double.TryParse(time, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return 0;
            }

            return (int)Math.Round(seconds * 1000);
        }
    }
}
