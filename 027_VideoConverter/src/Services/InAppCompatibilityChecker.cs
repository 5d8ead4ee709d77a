using Monetization.Services;

namespace VideoConverter.Services
{
	public class InAppCompatibilityChecker : ICompatibilityChecker
	{
		private readonly IVersionProvider _internetExplorerVersionProvider;

		public InAppCompatibilityChecker(IVersionProvider internetExplorerVersionProvider)
		{
			_internetExplorerVersionProvider = internetExplorerVersionProvider;
		}

		/// <summary>
		/// True only when the reported major version is 11 or higher; the fallback 0.0 version
		/// fails.
		/// </summary>
		public bool IsCompatible()
		{
			return _internetExplorerVersionProvider.GetVersion().Major >= 11;
		}
	}
}
