using System;

namespace ProductUpdater.Model
{
	public interface ILastDisplayTimeInfoProvider
	{
		DateTime? GetLastDisplayTime();

		void SetLastDisplayTime();
	}
}
