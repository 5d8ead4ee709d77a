namespace ProductUpdater.Model
{
	public interface IUpdateChecker
	{
		bool IsNewVersionAvailable(IDravotoApplication application);
	}
}
