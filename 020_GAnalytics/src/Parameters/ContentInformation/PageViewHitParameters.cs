/*
 * Page view fields, given either as a full location or as host plus path, optionally with a title.
 */
namespace GAnalytics.Parameters.ContentInformation
{
	public class PageViewHitParameters : ParameterSet
	{
		public PageViewHitParameters(DocumentLocation location, DocumentTitle title)
			: base(location, title)
		{}

		public PageViewHitParameters(DocumentHost hostName, DocumentPath path, DocumentTitle title)
			: base(hostName, path, title)
		{}

		/// <summary>
		/// Pairs the location with Parameter.Empty, which ParameterSet drops, so only "dl=..." is
		/// rendered.
		/// </summary>
		public PageViewHitParameters(string location)
			: base(new DocumentLocation(location), Parameter.Empty)
		{ }

		public PageViewHitParameters(string location, string title)
			: this(new DocumentLocation(location), new DocumentTitle(title))
		{ }

		public PageViewHitParameters(string hostName, string path, string title)
			: this(new DocumentHost(hostName), new DocumentPath(path), new DocumentTitle(title))
		{ }
	}
}
