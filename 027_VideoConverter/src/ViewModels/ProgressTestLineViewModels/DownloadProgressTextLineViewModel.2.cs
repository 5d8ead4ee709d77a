/*
 * Holds the state one row in the download progress list needs for display: whether it is the last
 * row, and whether it is shown. IsLast feeds LastDownloadBorder, and the Visibility setter and
 * Expand both write the shared _visible flag and raise the Visibility notification.
 */
using System;
using System.Windows;
using ConverterCommon.DataConverters;
using ConverterCommon.Models;
using ConverterCommon.Models.SmartDownloaderExtended;
using AlvaLin;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public partial class DownloadProgressTextLineViewModel : ProgressTextLineViewModel
	{
		public DownloadProgressTextLineViewModel(String format, IOptions options, SiteID siteId, bool isLast, 
            bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled) 
            : base(format, options, siteId, isSuperSpeedPackApplicable, isBindingsEnabled)
		{
			_isLast = isLast;
		}

		public bool IsLast
		{
		    get { return _isLast; }
			set
			{
			    _isLast = value;
				// The notice names LastDownloadBorder because its getter reads _isLast. No notice
				// is raised for IsLast itself.
				OnPropertyChanged("LastDownloadBorder");
			}
		}

		public override Visibility Visibility
		{
			get { return BoolToVisibilityConverter.Convert(_visible); }
			set
			{
				// The Visibility value is stored as a bool in _visible, and the getter converts it
				// back, so the setter and Expand share one flag.
				_visible = InverseVisibilityConverter.Convert(value);
				OnPropertyChanged("Visibility");
			}
		}

		public Thickness LastDownloadBorder
		{
			get { return !_isLast ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 0, 1); }
		}

		/// <summary>
		/// Sets the same flag as the Visibility setter, but takes a bool directly instead of a
		/// Visibility value.
		/// </summary>
		public void Expand(bool value)
		{
			_visible = value;
			OnPropertyChanged("Visibility");
		}
	}
}
