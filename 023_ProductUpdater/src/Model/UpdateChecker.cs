using ElnoRia;

namespace ProductUpdater.Model
{
	public class UpdateChecker : IUpdateChecker
	{
		public bool IsNewVersionAvailable(IDravotoApplication application)
		{
			return AppUpdater.CheckForUpdate(application.AppType, application.CurrentVersion, application.CultureInfo) == UpdateStatus.NewVersion;
		}
	}
}
