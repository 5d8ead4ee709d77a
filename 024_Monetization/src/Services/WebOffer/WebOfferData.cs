/*
 * Holds user, session, application, OS, language, location, installation, experiment and timing
 * values as settable properties, with no logic of its own.
 */
using System.Collections.Generic;

namespace Monetization.Services.WebOffer
{
    public class WebOfferData
    {
        public string UserId { get; set; }
        public string SessionId { get; set; }

        public string Application { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string OsVersion { get; set; }

        public string Language { get; set; }

        public string Country { get; set; }
        public string Region { get; set; }
        public string City { get; set; }

        public string InstallationDate { get; set; }

        /// <summary>
        /// Both dictionaries stay null unless a caller assigns them.
        /// </summary>
        public IDictionary<string, string> EventProperties { get; set; }

        public IDictionary<string, string> Experiments { get; set; }

        /// <summary>
        /// Nullable, so a missing port is null rather than zero.
        /// </summary>
        public int? LocalServerPort { get; set; }
        public long ElapsedMilliseconds { get; set; }
    }
}
