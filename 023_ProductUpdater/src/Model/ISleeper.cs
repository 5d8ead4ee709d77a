using System;
using System.Threading.Tasks;

namespace ProductUpdater.Model
{
	public interface ISleeper
	{
		Task Sleep(TimeSpan timeSpan);
	}
}
