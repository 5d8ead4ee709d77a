namespace Common.Models.Packs
{
    public interface IPackFactoriesProvider
    {
        IPackFactory RemoveBrandingPackFactory { get; }

        IPackFactory SuperSpeedPackFactory { get; }
    }
}
