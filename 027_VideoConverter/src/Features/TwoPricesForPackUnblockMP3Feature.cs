/*
 * Feeds TimeBasedBusinessFeatureBase the registry wrapper and a fixed activation date, adding no
 * behaviour of its own.
 */
using System;
using System.Globalization;

using Common;
using Common.Features;
using Common.Tools;

namespace VideoConverter.Features
{
    class TwoPricesForPackUnblockMP3Feature : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// The invariant culture makes the parse independent of the user's locale.
        /// </summary>
        private static DateTime activationDate = DateTime.Parse("09/05/2016", CultureInfo.InvariantCulture);

        public TwoPricesForPackUnblockMP3Feature(IRegedit regedit) : base(regedit, activationDate)
        {
        }
    }
}
