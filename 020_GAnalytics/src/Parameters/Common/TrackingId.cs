/*
 * Tracking id field "tid"; values that do not start with "UA-" throw.
 */
using GAnalytics.Parameters.Validation;

namespace GAnalytics.Parameters.Common
{
	public class TrackingId : AParameter<string> {
		public TrackingId(string value) : base("tid", value, new TrackingIdValidator())
		{}
	}
}
