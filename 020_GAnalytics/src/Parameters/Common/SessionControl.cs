/*
 * Two shared instances render "sc=start" and "sc=end", and the private constructor prevents any
 * other value.
 */
namespace GAnalytics.Parameters.Common
{
// ReSharper disable once ClassNeverInstantiated.Global
	public class SessionControl : AParameter<SessionControl.Session>
	{
		/// <summary>
		/// Member names are lowercase because their ToString text is sent as the value.
		/// </summary>
		public enum Session
		{
			start,
			end
		}

		private SessionControl(Session state)
			: base("sc", state)
		{}

		private static readonly SessionControl _start = new SessionControl(Session.start);
		private static readonly SessionControl _end   = new SessionControl(Session.end);

		public static SessionControl Start
		{
			get { return _start; }
		}

		public static SessionControl End
		{
			get { return _end; }
		}
	}
}
