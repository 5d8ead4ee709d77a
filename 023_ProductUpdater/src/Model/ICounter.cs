namespace ProductUpdater.Model
{
	public interface ICounter
	{
		int Value { get; }

		void Increase();
	}
}
