using Common.Models;

namespace VideoConverter.Models
{
	public interface IBrowserViewPresenter : IPresenter
	{
		string Url { get; set; }
		bool ForceLogin { get; set; }
		/// <summary>
		/// Tells the caller whether sign-in reached the local redirect rather than being closed by
		/// the user.
		/// </summary>
		bool IsRedirectedToLocalHost { get; }
	}
}
