using System.Runtime.InteropServices;

namespace PlayerMSLib
{
    /// <summary>
    /// .NET events of the player; the runtime hands add and remove to _DPlayerMSEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_DPlayerMSEvents), typeof(_DPlayerMSEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DPlayerMSEvents_Event
    {
        event _DPlayerMSEvents_CurrentTimeEventHandler CurrentTime;
        event _DPlayerMSEvents_StatusChangeEventHandler StatusChange;
        event _DPlayerMSEvents_ButtonDownLEventHandler ButtonDownL;
        event _DPlayerMSEvents_ButtonUpLEventHandler ButtonUpL;
        event _DPlayerMSEvents_ButtonDownREventHandler ButtonDownR;
        event _DPlayerMSEvents_ButtonUpREventHandler ButtonUpR;
        event _DPlayerMSEvents_MouseMoveEventHandler MouseMove;
        event _DPlayerMSEvents_ButtonDblLEventHandler ButtonDblL;
        event _DPlayerMSEvents_ButtonDblREventHandler ButtonDblR;
    }
}
