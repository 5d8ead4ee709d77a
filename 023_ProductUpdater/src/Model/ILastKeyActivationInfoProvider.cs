using System;

namespace ProductUpdater.Model
{
	public interface ILastKeyActivationInfoProvider
	{
		DateTime? GetLastKeyActivationTime();
	}
}
