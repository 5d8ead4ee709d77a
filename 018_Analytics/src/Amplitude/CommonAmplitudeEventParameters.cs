/*
 * Mutable set of values shared by every Amplitude event. AmplitudeEvent copies all of them except
 * ShortAppName: the two cohort values go into user properties and the rest go onto the event
 * itself.
 */
namespace Analytics.Amplitude
{
    public class CommonAmplitudeEventParameters
           {
               public string UserId { get; set; }

               public long SessionId { get; set; }

               public string CohortDay { get; set; }

               public string CohortWeek { get; set; }

               public string Language { get; set; }

               public string Country { get; set; }

               public string Region { get; set; }

               public string City { get; set; }

               public string AppVersion { get; set; }

               public string OsVersion { get; set; }

               public string ShortAppName { get; set; }
    }
}
