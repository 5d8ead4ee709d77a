/*
 * Reports activation when any configured registry value exists and holds 1, reading them in one
 * read-only session and logging the result; an empty key list yields false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Tools;
using ProductUpdater.Tools;

namespace ProductUpdater.Model
{
	public class FvcProductActivationDetector : IProductActivationDetector
	{
		private readonly IRegedit _regedit;
		private readonly IEnumerable<string> _registryKeys;
		private readonly IPeephole _peephole;

		public FvcProductActivationDetector(IRegedit regedit, string[] registryKeys, IPeephole peephole)
		{
			_regedit = regedit;
			_registryKeys = registryKeys;
			_peephole = peephole;
		}

		public bool UserHasActivatedProducts()
		{
			using (var session = _regedit.OpenReadonlySession())
			{
				// Any stops at the first match, so later keys are not read.
				var result = _registryKeys.Any(key => session.KeyExists(key) && session.GetValue(key, 0) == 1);
				_peephole.WriteLine(String.Format("{0} UserHasActivatedProducts: {1}", nameof(FvcProductActivationDetector), result));

				return result;
			}
		}
	}
}
