/*
 * All behaviour comes from TimeBasedBusinessFeatureBase; this class only supplies the registry
 * wrapper and a fixed activation date.
 */
using System;
using System.Globalization;

using Common;
using Common.Features;
using Common.Tools;

namespace VideoConverter.Features
{
    public class TwoButtonGoldPackPaymentFeature : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// The invariant culture keeps the month/day order fixed whatever the machine's locale.
        /// </summary>
        private static DateTime activationDate =
            DateTime.Parse(
                "06/29/2016",
                CultureInfo.InvariantCulture
            );

        public TwoButtonGoldPackPaymentFeature(IRegedit regedit)
            : base(regedit, activationDate)
        {
        }
    }
}
