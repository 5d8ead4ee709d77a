/*
 * A progress line for one download item in a list. It adds a bottom-border flag for the last line
 * and a visibility flag that can be set directly. Both setters raise change notifications under
 * the names that bindings read, which are not the names of the properties being set.
 */
using System;
using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using AlvaLin;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public partial class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
	{
		public DownloadProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isLast,
            bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics, global::Monetization.Services.IPackRegistry packRegistry,
            IDravotoPlayer dravotoPlayer)
			: base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
		{
		    _isLast = isLast;
		}

		public bool IsLast
		{
			get { return _isLast; }
			set
			{
				_isLast = value;
				// Only the derived LastDownloadBorder is announced, because that is what depends
				// on _isLast.
				OnPropertyChanged("LastDownloadBorder");
			}
		}

		protected override object VisibilityValue
		{
			get { return BoolToVisibilityConverter.Convert(_visible); }
			set
			{
				// Maps the incoming Visibility back to the bool _visible through
				// InverseVisibilityConverter; the notification goes out as "Visibility", not as
				// this property's name.
				_visible = InverseVisibilityConverter.Convert((Visibility)value);
				OnPropertyChanged("Visibility");
			}
		}

		public Thickness LastDownloadBorder
		{
			get
			{
				// Gives a 1-unit bottom-only border to the last line and no border to the others.
				return _isLast ? new Thickness(0, 0, 0, 1) : new Thickness(0, 0, 0, 0);
			}
		}

		public void Expand(bool value)
		{
			_visible = value;
			OnPropertyChanged("Visibility");
		}
	}
}
