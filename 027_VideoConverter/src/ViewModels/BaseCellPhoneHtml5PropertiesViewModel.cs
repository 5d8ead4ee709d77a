/*
 * Declares an abstract view model that adds size-related members on top of
 * VideoFormatPropertiesViewModel, passing its settings, manager and registry object unchanged to
 * the base.
 */
using ConverterCommon.Models;
using System;

namespace VideoConverter.ViewModels {
	public abstract class BaseCellPhoneHtml5PropertiesViewModel : VideoFormatPropertiesViewModel {
		protected BaseCellPhoneHtml5PropertiesViewModel(FormatSettings settings,ConvertManager manager,Common.Regedit regedit) : base(settings, manager, regedit) {
		}
		public abstract Int64 MaxSizeInMBytes { get; }
		public abstract Int64 MinSizeInMBytes { get; }
		/// <summary>
		/// Only this size member and SizeCollectionIndex are writable.
		/// </summary>
		public abstract Int64 EditedSizeInMBytes { get; set; }
		public abstract String OutputFileSize { get; }
		public abstract Int32 SizeCollectionIndex { get; set; }
	}
}
