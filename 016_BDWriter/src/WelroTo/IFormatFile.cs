/*
 * Declares the COM interface for a file-level format, exposing its format string and comment as
 * BSTR properties with DispIds 100 and 105.
 */
using System;
using System.Runtime.InteropServices;

namespace WelroTo
{
	[ComImport]
	[Guid("27F29E96-6CD1-45A4-9BD4-C4F5BB4D8EB6")]
	public interface IFormatFile : IFormatBase
	{
		[DispId(100)]
		string FormatBSTR
		{
			[DispId(100)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(100)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		[DispId(105)]
		string Comment
		{
			[DispId(105)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(105)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}
	}
}
