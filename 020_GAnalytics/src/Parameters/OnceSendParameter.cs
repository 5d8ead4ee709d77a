/*
 * A parameter that is sent only if marked. ShouldSend and CancelSend toggle the mark until Freeze
 * locks it, so ShouldSend().Freeze().CancelSend() still sends.
 */
using GoCartMonad;

namespace GAnalytics.Parameters
{
	public class OnceSendParameter : IOnceSendParameter<OnceSendParameter>
	{
		private readonly IParameter _parameter;
		private bool _needToSend;
		private bool _freezed;

		public OnceSendParameter(IParameter parameter)
		{
			_parameter = parameter;
		}

		public OnceSendParameter ShouldSend()
		{
			if (!_freezed)
				_needToSend = true;
			return this;
		}

		public OnceSendParameter CancelSend()
		{
			if(!_freezed) 
				_needToSend = false;
			return this;
		}

		public OnceSendParameter Freeze()
		{
			_freezed = true;
			return this;
		}


		/// <summary>
		/// Renders the wrapped parameter whether or not it is marked.
		/// </summary>
		public override string ToString()
		{
			return _parameter.GetEscapedString();
		}

		// <IOnceSendParameter implementation>
		public Maybe<IParameter> Value {
			get { return new Maybe<IParameter>(_needToSend ? (IParameter)_parameter : null); }
		}
		// </IOnceSendParameter implementation>

	}
}
