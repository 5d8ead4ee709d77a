namespace Common.Models.Packs
{
    public interface IPackFactory
    {
        IPack CreatePack();
    }
}
