/*
 * Mutable holder for the per-user and per-session values that AmplitudeParameter copies into each
 * event. It is filled with an object initializer and then read through the read-only
 * ICommonAnalyticsParameters view.
 */
using System;

namespace GAnalytics
{
    public class CommonAnalyticsParameters : ICommonAnalyticsParameters
    {

        public string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// A 64-bit integer here; AmplitudeParameter widens it to a double.
        /// </summary>
        public Int64 SessionId
        {
            get;
            set;
        }

        public string CohortDay
        {
            get;
            set;
        }

        public string CohortWeek
        {
            get;
            set;
        }

        public string Language
        {
            get;
            set;
        }

        public string Country
        {
            get;
            set;
        }

        public string Region
        {
            get;
            set;
        }

        public string City
        {
            get;
            set;
        }

        public string AppVersion
        {
            get;
            set;
        }

        public string OsVersion
        {
            get;
            set;
        }

        /// <summary>
        /// AmplitudeParameter does not read this member.
        /// </summary>
        public string ShortAppName
        {
            get;
            set;
        }
    }
}
