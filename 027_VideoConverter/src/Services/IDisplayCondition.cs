namespace VideoConverter.Services
{
    public interface IDisplayCondition
    {
        bool IsNeedToShow();
    }
}
