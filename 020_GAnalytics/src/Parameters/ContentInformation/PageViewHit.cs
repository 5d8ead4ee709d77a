/*
 * Page view hit rendered as "t=pageview" followed by its parameters, e.g.
 * "t=pageview&dl=home&dt=Start" for location "home" and title "Start".
 */
namespace GAnalytics.Parameters.ContentInformation
{
	public class PageViewHit : Hit<PageViewHitParameters>
	{
		public PageViewHit(PageViewHitParameters hitParameters)
			: base(HitType.Type.pageview, hitParameters)
		{
		}

		public PageViewHit(string location)
			: this(new PageViewHitParameters(location))
		{
		}

		public PageViewHit(string location, string title)
			: this(new PageViewHitParameters(location, title))
		{
		}
	}
}
