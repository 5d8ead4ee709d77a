/*
 * Declares a contract for adding, fetching and checking split tests by their type, plus an
 * initialization call and events for first roll, finish and initialization.
 */
using System;
using Toggling;

namespace SplitTesting
{
	public interface ISplitTestingService
	{
		void AddSplitTest<T>() where T: class, ISplitTest, new();

		T GetSplitTest<T>() where T: class, ISplitTest, new();

		bool WasAdded<T>() where T: class, ISplitTest, new();

		bool WasRolled<T>() where T: class, ISplitTest, new();

		void Initialize();

		event Action<ISplitTest> SplitTestRolledFirstTime;

		event Action<ISplitTest> SplitTestFinished;

		event Action<ISplitTest> SplitTestInitialized;
	}
}
