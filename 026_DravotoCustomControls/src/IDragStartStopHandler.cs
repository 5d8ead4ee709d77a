using System;

namespace Dravoto.CustomControls
{
	/// <summary>
	/// Implements event handling for start and stop dragging windows
	/// for example, DragMove: https://msdn.microsoft.com/en-us/library/system.windows.window.dragmove(v=vs.110).aspx
	/// </summary>
	public interface IDragStartStopHandler
	{
		/// <summary>
		/// Implementers raise this pair around a window drag, the started event before the move and
		/// the finished event after it.
		/// </summary>
		event EventHandler DragMoveStartedEvent;
		event EventHandler DragMoveFinishedEvent;
	}
}
