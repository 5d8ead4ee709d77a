namespace ProductUpdater.Model
{
	public interface ISegmentProvider
	{
		string GetSegment();
	}
}
