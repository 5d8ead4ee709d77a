using System.Runtime.InteropServices;

namespace PlayerMSLib
{
    /// <summary>
    /// Coclass interface of the player: its dispatch interface and its events, created as PlayerMSClass.
    /// </summary>
    [ComImport]
    [Guid("936A6967-5C28-47B6-8240-7E268823B494")]
    [CoClass(typeof(PlayerMSClass))]
    public interface PlayerMS : _DPlayerMS, _DPlayerMSEvents_Event
    {
    }
}
