/*
 * Shared empty parameter that renders nothing, so ParameterSet leaves it out without adding a
 * stray "&".
 */
namespace GAnalytics.Parameters
{
// ReSharper disable once ClassNeverInstantiated.Global
	public class Parameter : IParameter
	{
		private static readonly Parameter _empty = new Parameter();

		public static Parameter Empty
		{
			get { return _empty; }
		}

		private Parameter()
		{}

		public string GetEscapedString()
		{
			return string.Empty;
		}
	}
}
