namespace VideoConverter.Models.ConvertSettings
{
    public interface IBDSettings : IDiscSettings
    {
        DiscSettings.DiscSizes DiscSize { get; }

        BDWriter.BDMenuType MenuType { get; }
    }
}
