/*
 * Declares COM interop interfaces for audio and video codec formats. Both redeclare CodecBSTR
 * (DispId 100) and Bitrate (DispId 103) from their base interfaces with new, then add their own
 * settable properties.
 */
using System;
using System.Runtime.InteropServices;

namespace WelroTo
{
	[ComImport]
	[Guid("92AA846D-DF87-4267-BB72-804D55ACF14F")]
	public interface IFormatCodecAudio : IFormatCodecBase, IFormatBase
	{
		/// <summary>
		/// The string crosses the COM boundary as a BSTR in both directions, per the return and
		/// parameter MarshalAs attributes.
		/// </summary>
		[DispId(100)]
		new string CodecBSTR
		{
			[DispId(100)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(100)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		[DispId(103)]
		new int Bitrate
		{
			[DispId(103)]
			get;
			[DispId(103)]
			[param: In]
			set;
		}

		[DispId(201)]
		int SampleRate
		{
			[DispId(201)]
			get;
			[DispId(201)]
			[param: In]
			set;
		}

		[DispId(202)]
		int Channels
		{
			[DispId(202)]
			get;
			[DispId(202)]
			[param: In]
			set;
		}
	}

	[ComImport]
	[Guid("84572DBF-EB05-45FD-8206-444A749D7B71")]
	public interface IFormatCodecVideo : IFormatCodecBase, IFormatBase
	{
		[DispId(100)]
		new string CodecBSTR
		{
			[DispId(100)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(100)]
			[param: MarshalAs(UnmanagedType.BStr)]
			[param: In]
			set;
		}

		[DispId(103)]
		new int Bitrate
		{
			[DispId(103)]
			get;
			[DispId(103)]
			[param: In]
			set;
		}

		/// <summary>
		/// TimeBaseNum and TimeBaseDen are separate ints, read and written independently.
		/// </summary>
		[DispId(207)]
		int TimeBaseNum
		{
			[DispId(207)]
			get;
			[DispId(207)]
			[param: In]
			set;
		}

		[DispId(208)]
		int TimeBaseDen
		{
			[DispId(208)]
			get;
			[DispId(208)]
			[param: In]
			set;
		}

		/// <summary>
		/// Takes width, height and both sample aspect terms together in one call.
		/// </summary>
		[DispId(221)]
		void InitBySampleAspect([In] int newWidth, [In] int newHeight, [In] int newSampleAspectX, [In] int newSampleAspectY);
	}
}
