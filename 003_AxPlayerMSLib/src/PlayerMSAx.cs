/*
 * Routes callbacks from the PlayerMS COM event interface into an AxPlayerMS control. Every
 * interface method wraps its arguments in a matching event-argument object and passes it, with the
 * control as sender, to one of the control's RaiseOn methods. The delegates at the end give the
 * handler signatures for those event-argument types.
 */
namespace AxPlayerMSLib
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM sees this class only
    /// through the interfaces it implements, here _DPlayerMSEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxPlayerMSEventMulticaster : PlayerMSLib._DPlayerMSEvents
    {
        /// <summary>
        /// Set once in the constructor and used by every callback; a null parent makes each
        /// callback throw NullReferenceException.
        /// </summary>
        private AxPlayerMS parent;

        public AxPlayerMSEventMulticaster(AxPlayerMS parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Unlike the other callbacks, both values arrive by reference and can be changed by event
        /// handlers.
        /// </summary>
        public virtual void CurrentTime(ref long rtNow, ref long rtDur)
        {
            _DPlayerMSEvents_CurrentTimeEvent e = new _DPlayerMSEvents_CurrentTimeEvent(rtNow, rtDur);
            this.parent.RaiseOnCurrentTime(this.parent, e);
            // Copying the fields back after the handlers run returns any value a handler set on e
            // to the caller; without these two lines such changes would be lost.
            rtNow = e.rtNow;
            rtDur = e.rtDur;
        }

        public virtual void StatusChange(int lNum, int lValue)
        {
            this.parent.RaiseOnStatusChange(this.parent, new _DPlayerMSEvents_StatusChangeEvent(lNum, lValue));
        }

        /// <summary>
        /// The mouse callbacks pass nFlags, x and y through unchanged; only the event-argument type
        /// and the RaiseOn method differ between them.
        /// </summary>
        public virtual void ButtonDownL(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonDownL(this.parent, new _DPlayerMSEvents_ButtonDownLEvent(nFlags, x, y));
        }

        public virtual void ButtonUpL(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonUpL(this.parent, new _DPlayerMSEvents_ButtonUpLEvent(nFlags, x, y));
        }

        public virtual void ButtonDownR(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonDownR(this.parent, new _DPlayerMSEvents_ButtonDownREvent(nFlags, x, y));
        }

        public virtual void ButtonUpR(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonUpR(this.parent, new _DPlayerMSEvents_ButtonUpREvent(nFlags, x, y));
        }

        public virtual void MouseMove(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnMouseMoveEvent(this.parent, new _DPlayerMSEvents_MouseMoveEvent(nFlags, x, y));
        }

        public virtual void ButtonDblL(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonDblL(this.parent, new _DPlayerMSEvents_ButtonDblLEvent(nFlags, x, y));
        }

        public virtual void ButtonDblR(uint nFlags, int x, int y)
        {
            this.parent.RaiseOnButtonDblR(this.parent, new _DPlayerMSEvents_ButtonDblREvent(nFlags, x, y));
        }
    }

    /// <summary>
    /// Each delegate takes the control as sender and the event-argument type built by the matching
    /// callback above.
    /// </summary>
    public delegate void _DPlayerMSEvents_ButtonDblLEventHandler(object sender, _DPlayerMSEvents_ButtonDblLEvent e);

    public delegate void _DPlayerMSEvents_ButtonDblREventHandler(object sender, _DPlayerMSEvents_ButtonDblREvent e);

    public delegate void _DPlayerMSEvents_ButtonDownLEventHandler(object sender, _DPlayerMSEvents_ButtonDownLEvent e);

    public delegate void _DPlayerMSEvents_ButtonDownREventHandler(object sender, _DPlayerMSEvents_ButtonDownREvent e);

    public delegate void _DPlayerMSEvents_ButtonUpLEventHandler(object sender, _DPlayerMSEvents_ButtonUpLEvent e);

    public delegate void _DPlayerMSEvents_ButtonUpREventHandler(object sender, _DPlayerMSEvents_ButtonUpREvent e);

    public delegate void _DPlayerMSEvents_CurrentTimeEventHandler(object sender, _DPlayerMSEvents_CurrentTimeEvent e);

    public delegate void _DPlayerMSEvents_MouseMoveEventHandler(object sender, _DPlayerMSEvents_MouseMoveEvent e);

    public delegate void _DPlayerMSEvents_StatusChangeEventHandler(object sender, _DPlayerMSEvents_StatusChangeEvent e);
}
