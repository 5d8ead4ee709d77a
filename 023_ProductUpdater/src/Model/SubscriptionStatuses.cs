namespace ProductUpdater.Model
{
	public enum SubscriptionStatuses
	{
		Active,
		Expired
	}
}
