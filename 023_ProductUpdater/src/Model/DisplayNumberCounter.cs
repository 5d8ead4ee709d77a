/*
 * Keeps a display count in one registry value. Value rereads it and caches it; Increase writes
 * that cached number plus one, so without a prior Value read it writes 1.
 */
using Common.Tools;

namespace ProductUpdater.Model
{
	public class DisplayNumberCounter : ICounter
	{
		private const string RegistryKey = "UnsubscribeOfferAlreadyShowTime";
		private readonly IRegedit _regedit;
		private int _value;

		public DisplayNumberCounter(IRegedit regedit)
		{
			_regedit = regedit;
		}

		public int Value
		{
			get
			{
				using (var session = _regedit.OpenReadonlySession())
				{
					_value = session.GetValue(RegistryKey, 0);
				}
				return _value;
			}
		}

		public void Increase()
		{
			using (var session = _regedit.OpenSession())
			{
				session.SetValue(RegistryKey, _value + 1);
				_value++;
			}
		}
	}
}
