// Stand-in for the engine's SelraTiaBaseLib COM interface of a decoded video frame.
namespace SelraTiaBaseLib
{
    public interface IMediaDataVideo
    {
        int this[int plane] { get; }
        int Width { get; }
        int Height { get; }
        object GetSafeArray();
    }
}
