namespace ProductUpdater.Model
{
	public interface IProductActivationDetector
	{
		bool UserHasActivatedProducts();
	}
}
