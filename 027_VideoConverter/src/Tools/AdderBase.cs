using System.Linq;
using VideoConverter.ViewModels;

namespace VideoConverter.Tools
{
	/// <summary>
	/// Base of the classes that add files to the converter: the file dialog filters for the kinds it takes.
	/// </summary>
	public abstract class AdderBase
	{
		/// <summary>
		/// The photo extensions the program takes (MainViewModel.PhotoExtensions), as an open-file dialog filter.
		/// </summary>
		public static string PhotoFilter
		{
			get
			{
				string patterns = string.Join(";", MainViewModel.PhotoExtensions.Select(e => "*." + e.ToLowerInvariant()));
				return patterns + "|" + patterns;
			}
		}
	}
}
