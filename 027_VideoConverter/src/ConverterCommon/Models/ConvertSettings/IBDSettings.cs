namespace VideoConverter.Models.ConvertSettings
{
    public interface IBDSettings : IDiscSettings
    {
    }
}
