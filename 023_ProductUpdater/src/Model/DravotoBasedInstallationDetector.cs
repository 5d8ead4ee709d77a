using ElnoRia;
using Microsoft.Win32;

namespace ProductUpdater.Model
{
	/// <summary>
	/// Installed when the installer's key Software\Dravoto\&lt;application&gt; exists.
	/// </summary>
	public class DravotoBasedInstallationDetector : IInstallationDetector
	{
		private readonly AppType _appType;

		public DravotoBasedInstallationDetector(AppType appType)
		{
			_appType = appType;
		}

		public bool IsInstalled()
		{
			using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Dravoto\" + AppTypeExtension.GetRegistryPath(_appType)))
			{
				return key != null;
			}
		}
	}
}
