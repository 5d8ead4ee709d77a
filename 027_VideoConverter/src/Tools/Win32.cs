using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace VideoConverter.Tools
{
	/// <summary>
	/// Window coordinates from the Windows API, for placing a window over a part of another one.
	/// </summary>
	public static class Win32
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X;
			public int Y;

			public POINT(Point point)
			{
				X = (int)point.X;
				Y = (int)point.Y;
			}
		}

		[DllImport("user32.dll")]
		private static extern bool ClientToScreen(IntPtr hWnd, ref POINT point);

		/// <summary>
		/// Turns a point of the window's client area into screen coordinates in device-independent units
		/// (WPF's), so a window can be placed there on any DPI.
		/// </summary>
		public static void ClientToScreenWithDPI(IntPtr hWnd, ref POINT point)
		{
			ClientToScreen(hWnd, ref point);
			var source = HwndSource.FromHwnd(hWnd);
			if (source?.CompositionTarget != null)
			{
				Point units = source.CompositionTarget.TransformFromDevice.Transform(new Point(point.X, point.Y));
				point.X = (int)units.X;
				point.Y = (int)units.Y;
			}
		}
	}
}
