namespace ProductUpdater.Model
{
	public interface IInstallationDetector
	{
		bool IsInstalled();
	}
}
