/*
 * Prefixes a parameter set with its hit type, so a social hit renders "t=social&" followed by the
 * set's fields.
 */
using GAnalytics.Extensions;


namespace GAnalytics.Parameters
{
	public class Hit<T> : IParameter where T : ParameterSet
	{
		private readonly HitType _hitType;
		private readonly T _hitParameters;

		public Hit(HitType.Type hitType, T hitParameters)
			: this(new HitType(hitType), hitParameters)
		{ }

		private Hit(HitType hitType, T hitParameters)
		{
			this._hitType = hitType;
			this._hitParameters = hitParameters;
		}

		public string GetEscapedString()
		{
			return this._hitType.Add(_hitParameters).GetEscapedString();
		}
	}
}
