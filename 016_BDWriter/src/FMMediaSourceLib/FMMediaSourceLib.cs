/*
 * Declares COM interop interfaces for media source objects, each bound to its COM type by its Guid
 * attribute, plus an acceleration enum. IMediaSource exposes Duration and per-track enabled state.
 * The derived interfaces add ways to attach other sources, add tracks or views, and set delete
 * intervals. ComImport interfaces do not carry base members into their own layout, so derived
 * interfaces redeclare members such as Duration and DurationOriginal with new and keep the same
 * DispId values.
 */
using System;
using System.Runtime.InteropServices;

namespace FMMediaSourceLib
{
	public enum FM_ACCELERATION
	{
		/// <summary>
		/// FM_ACCEL_NONE and FM_ACCELERATION_OFF are both 0, and FM_ACCEL_DXVA and
		/// FM_ACCELERATION_ON are both 1, so only two distinct values exist.
		/// </summary>
		FM_ACCEL_NONE,
		FM_ACCEL_DXVA = 1,
		FM_ACCELERATION_OFF = 0,
		FM_ACCELERATION_ON = 1
	}

	[ComImport]
	[Guid("e7c8d439-92c5-4bfa-bbd1-7bf00b9e363a")]
	public interface IDeleteInterval
	{
		[DispId(1)]
		void AddInterval([In] long timeStart, [In] long timeEnd);
	}

	[ComImport]
	[Guid("63352CB4-A345-4D40-B5CD-AF7189E2954E")]
	public interface IMediaSource
	{
		[DispId(1)]
		long Duration
		{
			[DispId(1)]
			get;
		}

		[DispId(13)]
		int GetTrackEnabled([In] int TrackType, [In] int TrackIndex);
	}

	[ComImport]
	[Guid("bb66678b-c7f5-4958-9150-780372b8395c")]
	public interface IMediaSourceLoop : IMediaSourceStreams, IMediaSource
	{
		new long DurationOriginal
		{
			[DispId(100)]
			get;
			[DispId(100)]
			[param: In]
			set;
		}

		/// <summary>
		/// The source is marshaled as a raw IUnknown pointer, not through IDispatch or a VARIANT.
		/// </summary>
		[DispId(200)]
		void SetSource([In][MarshalAs(UnmanagedType.IUnknown)] object pSource);
	}

	[ComImport]
	[Guid("9FBD481C-2888-432B-BAD8-BD4CFED30DC4")]
	public interface IMediaSourceSyncReader : IMediaSourceStreams, IMediaSource
	{
		/// <summary>
		/// DispId 200 is also used by SetSource on IMediaSourceLoop and IMediaSourceMultiview, each
		/// within its own interface.
		/// </summary>
		[DispId(200)]
		void AddTrack([In] int TrackType, [In] int TrackNumber, [In][MarshalAs(UnmanagedType.IUnknown)] object pSource, [In] int SourceTrackNumber);
	}

	[ComImport]
	[Guid("cbe0a0cb-38b8-4ba9-beac-c26cb95a5c5f")]
	public interface IMediaSourceMultiview : IMediaSourceStreams, IMediaSource
	{
		[DispId(5)]
		void Close();

		[DispId(116)]
		void SetDeleteInterval([In][MarshalAs(UnmanagedType.IUnknown)] object pDelInt);

		[DispId(200)]
		void SetSource([In][MarshalAs(UnmanagedType.IUnknown)] object pSource, [In] int lMainVideoTrackNumber);

		[DispId(201)]
		void AddView([In][MarshalAs(UnmanagedType.IUnknown)] object pSource, [In] int lVideoTrackNumber, [In] int posX, [In] int posY, [In] int viewWidth, [In] int viewHeight, [In] int viewAspectX, [In] int viewAspectY, [In] int IsSampleAspect, [In] int CropFactor);
	}

	[Guid("3d09445c-efdf-4126-aea3-ee7d35342aa3")]
	[ComImport]
	public interface IMediaSourceStreams : IMediaSource
	{
		[DispId(1)]
		new long Duration
		{
			[DispId(1)]
			get;
		}

		[DispId(16)]
		void ReleaseInternalData();

		[DispId(19)]
		FM_ACCELERATION Acceleration
		{
			[DispId(19)]
			get;
			[DispId(19)]
			[param: In]
			set;
		}

		[DispId(100)]
		long DurationOriginal
		{
			[DispId(100)]
			get;
			[DispId(100)]
			[param: In]
			set;
		}
	}

	[Guid("62b3bfe9-670c-4888-b58a-93fe5b084731")]
	[ComImport]
	public interface IMediaSourceAudioSilence : IMediaSourceContainer, IMediaSourceStreams, IMediaSource
	{
		new long DurationOriginal
		{
			[DispId(100)]
			get;
			[DispId(100)]
			[param: In]
			set;
		}
	}
}
