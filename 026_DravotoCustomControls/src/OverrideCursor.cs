using System;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
	/// <summary>
	/// Helper class that sets Mouse.OverrideCursor in the ctor and then clears
	/// the override cursor when called Dispose().
	/// 
	/// Useful when a potentially time-consuming operation is performed.
	/// where WaitCursor would be a useful thing to display
	/// </summary>
	public class OverrideCursor : IDisposable
	{
		/// <summary>
		/// Sets a cursor for the whole application until Dispose; meant for a using block around
		/// long work.
		/// </summary>
		public OverrideCursor(Cursor changeToCursor)
		{
			Mouse.OverrideCursor = changeToCursor;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Clears any override, not just this one, so nested instances cannot restore an outer
			// cursor.
			Mouse.OverrideCursor = null;
		}
		#endregion
	}
}
