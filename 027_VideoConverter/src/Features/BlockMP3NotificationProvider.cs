using System;
using System.Globalization;
using Common.Features;

namespace VideoConverter.Features
{
    internal class BlockMP3NotificationProvider : IBusinessFeatureActivationDateProvider
    {
        private const string DateStr = "04/01/2016";

        public BlockMP3NotificationProvider()
        {
            // The date string is parsed with the invariant culture, so it always reads month first
            // (April 1, 2016) whatever the user's regional settings.
            DateWhenFeatureWasActivated = DateTime.Parse(DateStr, CultureInfo.InvariantCulture);
        }

        public DateTime DateWhenFeatureWasActivated { get; private set; }
    }
}
