/*
 * Exposes the shared GlobalInfo read-only, as HttpGen provides it.
 */
namespace ValriNo
{
    public interface IHttpGen
    {
        GlobalSettings.GlobalInfo GlobalInfo { get; }
    }
}
