namespace Common.Features
{
    public interface IBusinessFeature
    {
        bool IsApplicable();
    }
}
