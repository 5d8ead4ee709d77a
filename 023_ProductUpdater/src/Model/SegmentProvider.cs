using Microsoft.Win32;

namespace ProductUpdater.Model
{
	/// <summary>
	/// Reads the installer's TargetGroup value under the application's settings path; none gives
	/// an empty segment.
	/// </summary>
	public class SegmentProvider : ISegmentProvider
	{
		private const string TargetGroup = "TargetGroup";
		private readonly IRegistryHelper _registryHelper;
		private readonly string _settingsRegistryPath;

		public SegmentProvider(IRegistryHelper registryHelper, string settingsRegistryPath)
		{
			_registryHelper = registryHelper;
			_settingsRegistryPath = settingsRegistryPath;
		}

		public string GetSegment()
		{
			return _registryHelper.ReadString(Registry.LocalMachine, _settingsRegistryPath, TargetGroup);
		}
	}
}
