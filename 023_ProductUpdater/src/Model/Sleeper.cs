/*
 * Returns a task that finishes after the delay, blocking a worker thread meanwhile.
 */
using System;
using System.Threading.Tasks;

namespace ProductUpdater.Model
{
	public class Sleeper : ISleeper
	{
		public Task Sleep(TimeSpan timeSpan)
		{
			return Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(timeSpan);
			});
		}
	}
}
