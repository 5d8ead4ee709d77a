using System.IO;
using ElnoRia;
using Microsoft.Win32;

namespace ProductUpdater.Model
{
	/// <summary>
	/// Installed when SOFTWARE\Dravoto\AppPaths names an existing executable for the application.
	/// </summary>
	public class AppPathsBasedInstallationDetector : IInstallationDetector
	{
		private const string AppPathsRegistryPath = @"SOFTWARE\Dravoto\AppPaths";
		private readonly AppType _appType;

		public AppPathsBasedInstallationDetector(AppType appType)
		{
			_appType = appType;
		}

		public bool IsInstalled()
		{
			using (var key = Registry.LocalMachine.OpenSubKey(AppPathsRegistryPath))
			{
				var path = key?.GetValue(_appType.GetString()) as string;
				return !string.IsNullOrEmpty(path) && File.Exists(path);
			}
		}
	}
}
