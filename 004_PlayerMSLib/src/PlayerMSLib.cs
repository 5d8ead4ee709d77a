/*
 * Wraps a COM media-player control for .NET: one class declares the control's properties, methods
 * and events, and two helper classes carry the control's outgoing event calls back to managed
 * handlers. When the first handler is added to any event, the event provider asks the control's
 * connection point container for one connection point and keeps it. Each handler added after that
 * gets its own sink helper, registered through Advise, and the helper forwards matching calls to
 * that handler. Removing a handler unregisters its helper, and removing the last one releases the
 * connection point. Dispose or the finalizer unregisters every helper that is still connected.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace PlayerMSLib
{
    /// <summary>
    /// Sink object that the COM control calls back on. ClassInterfaceType.None means no class
    /// interface is generated, so COM reaches it only through the event interface it implements,
    /// and FHidden keeps the type out of type-library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DPlayerMSEvents_SinkHelper : _DPlayerMSEvents
    {
        /// <summary>
        /// Handler slots, one per event, all null after construction. The event provider fills
        /// exactly one slot per helper, so each helper forwards a single event kind and ignores the
        /// rest.
        /// </summary>
        public _DPlayerMSEvents_CurrentTimeEventHandler m_CurrentTimeDelegate;
        public _DPlayerMSEvents_StatusChangeEventHandler m_StatusChangeDelegate;
        public _DPlayerMSEvents_ButtonDownLEventHandler m_ButtonDownLDelegate;
        public _DPlayerMSEvents_ButtonUpLEventHandler m_ButtonUpLDelegate;
        public _DPlayerMSEvents_ButtonDownREventHandler m_ButtonDownRDelegate;
        public _DPlayerMSEvents_ButtonUpREventHandler m_ButtonUpRDelegate;
        public _DPlayerMSEvents_MouseMoveEventHandler m_MouseMoveDelegate;
        public _DPlayerMSEvents_ButtonDblLEventHandler m_ButtonDblLDelegate;
        public _DPlayerMSEvents_ButtonDblREventHandler m_ButtonDblRDelegate;

        /// <summary>
        /// Cookie returned by IConnectionPoint.Advise for this helper. The provider passes it back
        /// to Unadvise to disconnect this helper alone.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Because both values are ref with In and Out marshaling, a handler that changes current
        /// or total sends the changed values back to the COM caller.
        /// </summary>
        public void CurrentTime(
            [In][Out] ref long current,
            [In][Out] ref long total)
        {
            // A helper created for another event has this slot null, so the call is dropped. With
            // several helpers advised, every helper receives each call but only the matching one
            // forwards it.
            if (this.m_CurrentTimeDelegate != null)
                this.m_CurrentTimeDelegate(ref current, ref total);
        }

        /// <summary>
        /// Forwards the status and detail integers as received; this helper gives no meaning to
        /// their values.
        /// </summary>
        public void StatusChange(
            [In] int status,
            [In] int detail)
        {
            if (this.m_StatusChangeDelegate != null)
                this.m_StatusChangeDelegate(status, detail);
        }

        /// <summary>
        /// Mouse callbacks pass flags and x, y coordinates through unchanged, with no filtering or
        /// conversion.
        /// </summary>
        public void ButtonDownL(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            // Same null-check pattern as every callback here: with no handler attached, the event
            // is ignored without error.
            if (this.m_ButtonDownLDelegate != null)
                this.m_ButtonDownLDelegate(flags, x, y);
        }

        public void ButtonUpL(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_ButtonUpLDelegate != null)
                this.m_ButtonUpLDelegate(flags, x, y);
        }

        public void ButtonDownR(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_ButtonDownRDelegate != null)
                this.m_ButtonDownRDelegate(flags, x, y);
        }

        public void ButtonUpR(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_ButtonUpRDelegate != null)
                this.m_ButtonUpRDelegate(flags, x, y);
        }

        /// <summary>
        /// Mouse moves can arrive often; each one is still only a null check plus a delegate call.
        /// </summary>
        public void MouseMove(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_MouseMoveDelegate != null)
                this.m_MouseMoveDelegate(flags, x, y);
        }

        public void ButtonDblL(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_ButtonDblLDelegate != null)
                this.m_ButtonDblLDelegate(flags, x, y);
        }

        /// <summary>
        /// Last callback of the event interface; it follows the same forwarding rule as the others.
        /// </summary>
        public void ButtonDblR(
            [In] uint flags,
            [In] int x,
            [In] int y)
        {
            if (this.m_ButtonDblRDelegate != null)
                this.m_ButtonDblRDelegate(flags, x, y);
        }

        /// <summary>
        /// Internal, so only this assembly creates helpers, in practice the event provider when a
        /// handler is added. Every slot starts null and the cookie starts at 0 until Advise
        /// supplies a real one.
        /// </summary>
        internal _DPlayerMSEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_CurrentTimeDelegate = null;
            this.m_StatusChangeDelegate = null;
            this.m_ButtonDownLDelegate = null;
            this.m_ButtonUpLDelegate = null;
            this.m_ButtonDownRDelegate = null;
            this.m_ButtonUpRDelegate = null;
            this.m_MouseMoveDelegate = null;
            this.m_ButtonDblLDelegate = null;
            this.m_ButtonDblRDelegate = null;
        }
    }

    /// <summary>
    /// Implements add and remove for each control event by managing COM connection-point
    /// subscriptions. All state is guarded by a lock on the instance, so adds, removes and Release
    /// from different threads run one at a time.
    /// </summary>
    internal sealed class _DPlayerMSEvents_EventProvider : _DPlayerMSEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly so the provider does not keep the control's container alive. It is read only
        /// in Init, when the connection point is first needed.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// One helper per added handler, in the order they were added. The list is null before the
        /// first add and is set back to null when the last handler is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// The connection point for the control's event interface. It is null until Init runs and
        /// becomes null again after the last handler is removed, which makes the next add run Init
        /// again.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs lazily under the instance lock from an add accessor. It looks up the connection
        /// point on the container and starts an empty helper list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            // Identifier of the outgoing event interface, built from 16 bytes. FindConnectionPoint
            // uses it to pick which of the container's connection points to return.
            Guid eventsGuid = new Guid(
                new byte[]
                {
                    (byte) 0x85,
                    (byte) 0x7a,
                    (byte) 0xec,
                    (byte) 0xca,
                    (byte) 0x18,
                    (byte) 0x12,
                    (byte) 0x3c,
                    (byte) 0x4b,
                    (byte) 0xa7,
                    (byte) 0xb7,
                    (byte) 0x35,
                    (byte) 0x3e,
                    (byte) 0x95,
                    (byte) 0x5c,
                    (byte) 0x3d,
                    (byte) 0x7e
                });
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) this.m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            // Stores the result for all later Advise and Unadvise calls.
            this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) connectionPoint;
            // Safe to replace the list here because Init runs only while the connection point is
            // null, which holds only before the first add or after the last removal has already
            // emptied the list.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Add registers a new COM subscription for each handler, and remove drops only the first
        /// one that matches. The other eight events below use the same pattern with a different
        /// slot.
        /// </summary>
        public event _DPlayerMSEvents_CurrentTimeEventHandler CurrentTime
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                // Set by Monitor.Enter only once the lock is really held, so the finally block
                // releases it only when it was taken.
                bool lockTaken = false;
                try
                {
                    // Locks on the provider itself. Every accessor and Release use this same lock.
                    Monitor.Enter((object)this, ref lockTaken);
                    // The first add of any event sets up the shared connection point and helper
                    // list.
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    // A separate helper per handler. Adding two handlers gives two helpers and two
                    // Advise registrations.
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    // Advise happens before the handler is stored, so a callback that arrives in
                    // between finds a null slot and is dropped.
                    this.m_ConnectionPoint.Advise((object)eventSinkHelper, out cookie);
                    // Kept on the helper so remove and Release can call Unadvise for this
                    // subscription.
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_CurrentTimeDelegate = value;
                    // If Advise throws, this line is never reached and the helper is not listed.
                    this.m_aEventSinkHelpers.Add((object)eventSinkHelper);
                }
                finally
                {
                    // Unlocks only when Enter succeeded. Calling Exit without holding the lock
                    // would throw.
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            // Finds the first helper whose CurrentTime handler equals value, unregisters it, and
            // tears down the shared connection when no helpers remain.
            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    // Null when nothing is subscribed, so removing a handler that was never added,
                    // or removing after the last one, does nothing.
                    if (this.m_aEventSinkHelpers != null)
                    {
                        // Count is taken before any removal, and the loop stops right after one
                        // removal, so shifting indexes never affect it.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                                // Skips helpers created for other events, whose slot for this
                                // event is null.
                                if (eventSinkHelper.m_CurrentTimeDelegate != null)
                                {
                                    // Delegate equality compares target and method. If the same
                                    // handler was added twice, one remove call takes out only the
                                    // first copy.
                                    if (((Delegate)eventSinkHelper.m_CurrentTimeDelegate).Equals((object)value))
                                    {
                                        // Taken out of the list before Unadvise, so if Unadvise
                                        // throws, the helper is already off the list.
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        // Count still holds the size before removal. Example: with
                                        // 3 helpers, count is 3, so the loop breaks and 2 stay
                                        // connected. With count 1, the list is now empty and the
                                        // code falls through to teardown.
                                        if (count > 1)
                                            break;
                                        // The last subscriber is gone, so the connection point's
                                        // COM reference is released and both fields are nulled. A
                                        // later add then runs Init for a fresh connection point.
                                        Marshal.ReleaseComObject((object)this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList)null;
                                        break;
                                    }
                                }
                                // Reached only when this helper did not match. The do-while runs
                                // at least once because count was checked above.
                                ++index;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same add and remove scheme as CurrentTime, but it uses the StatusChange slot of each
        /// helper.
        /// </summary>
        public event _DPlayerMSEvents_StatusChangeEventHandler StatusChange
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    // Whichever event is subscribed first triggers Init; later adds of any event
                    // share the same connection point.
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object)eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_StatusChangeDelegate = value;
                    this.m_aEventSinkHelpers.Add((object)eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

        
            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    // The helper list is shared across all events, so removing here can also end
                    // the connection used by other events when this was the only helper left.
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_StatusChangeDelegate != null)
                                {
                                    // Matching only looks at StatusChange slots, so a handler
                                    // object that is also attached to another event is left in
                                    // place there.
                                    if (((Delegate)eventSinkHelper.m_StatusChangeDelegate).Equals((object)value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object)this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList)null;
                                        break;
                                    }
                                }
                                ++index;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Subscription for left-button-down, built the same way with its own helper per handler.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDownLEventHandler ButtonDownL
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object)eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    // The handler is stored in the ButtonDownL slot, so this helper forwards only
                    // ButtonDownL callbacks.
                    eventSinkHelper.m_ButtonDownLDelegate = value;
                    this.m_aEventSinkHelpers.Add((object)eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonDownLDelegate != null)
                                {
                                    if (((Delegate)eventSinkHelper.m_ButtonDownLDelegate).Equals((object)value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        // Breaks while other helpers of any event remain. Only
                                        // removing the very last helper, whatever its event,
                                        // releases the connection point.
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object)this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList)null;
                                        break;
                                    }
                                }
                                ++index;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Subscription for left-button-up. It has its own helpers but shares the connection point
        /// and list.
        /// </summary>
        public event _DPlayerMSEvents_ButtonUpLEventHandler ButtonUpL
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_ButtonUpLDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonUpLDelegate != null)
                                {
                                    // An exact-match check: a handler that was never added to
                                    // ButtonUpL falls through the loop without any effect.
                                    if (((Delegate) eventSinkHelper.m_ButtonUpLDelegate).Equals((object) value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Subscription for right-button-down, same shape as the other mouse events.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDownREventHandler ButtonDownR
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_ButtonDownRDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonDownRDelegate != null)
                                {
                                    if (((Delegate) eventSinkHelper.m_ButtonDownRDelegate).Equals((object) value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        // Example: handlers on ButtonDownR and MouseMove give
                                        // count 2, so removing the ButtonDownR handler breaks here
                                        // and keeps the MouseMove connection alive.
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Subscription for right-button-up, same shape as the other mouse events.
        /// </summary>
        public event _DPlayerMSEvents_ButtonUpREventHandler ButtonUpR
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_ButtonUpRDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonUpRDelegate != null)
                                {
                                    if (((Delegate) eventSinkHelper.m_ButtonUpRDelegate).Equals((object) value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        // Releasing the connection point here also means Release
                                        // later returns early, because the field is null.
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Subscription for mouse movement. Each added handler costs one more Advise registration,
        /// and every incoming callback is offered to every helper.
        /// </summary>
        public event _DPlayerMSEvents_MouseMoveEventHandler MouseMove
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_MouseMoveDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_MouseMoveDelegate != null)
                                {
                                    if (((Delegate) eventSinkHelper.m_MouseMoveDelegate).Equals((object) value))
                                    {
                                        // Removed by index while the loop is still at that index.
                                        // The break that follows keeps the loop from reading past
                                        // the shortened list.
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Subscription for left double-click, handled like the single-click events.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDblLEventHandler ButtonDblL
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_ButtonDblLDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonDblLDelegate != null)
                                {
                                    if (((Delegate) eventSinkHelper.m_ButtonDblLDelegate).Equals((object) value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Subscription for right double-click, the last of the nine event accessors.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDblREventHandler ButtonDblR
        {
            add
            {
                _DPlayerMSEvents_SinkHelper eventSinkHelper;
                int cookie;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_ConnectionPoint == null)
                        this.Init();
                    eventSinkHelper = new _DPlayerMSEvents_SinkHelper();
                    cookie = 0;
                    this.m_ConnectionPoint.Advise((object) eventSinkHelper, out cookie);
                    eventSinkHelper.m_dwCookie = cookie;
                    eventSinkHelper.m_ButtonDblRDelegate = value;
                    this.m_aEventSinkHelpers.Add((object) eventSinkHelper);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }

            remove
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter((object)this, ref lockTaken);
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                _DPlayerMSEvents_SinkHelper eventSinkHelper = (_DPlayerMSEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                                if (eventSinkHelper.m_ButtonDblRDelegate != null)
                                {
                                    if (((Delegate) eventSinkHelper.m_ButtonDblRDelegate).Equals((object) value))
                                    {
                                        this.m_aEventSinkHelpers.RemoveAt(index);
                                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                        if (count > 1)
                                            break;
                                        Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                                        this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                                        this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                                        break;
                                    }
                                }
                                ++index;
                            } while (index < count);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
        }
        
        /// <summary>
        /// Casting to IConnectionPointContainer throws InvalidCastException if the object does not
        /// implement it. No connection is made here; that waits for the first add.
        /// </summary>
        public _DPlayerMSEvents_EventProvider(
            [In] object connectionPointContainer)
        {
            this.m_wkConnectionPointContainer = new WeakReference((object) (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) connectionPointContainer, false);
        }
        
        /// <summary>
        /// Unadvises every sink still connected and releases the connection point.
        /// </summary>
        ~_DPlayerMSEvents_EventProvider()
        {
            // Runs on the finalizer thread. It takes the same instance lock as the accessors.
            this.Release();
        }

        /// <summary>
        /// Shared by Dispose and the finalizer. Under the lock it unregisters each remaining helper
        /// by its cookie, then releases the connection point's COM reference.
        /// </summary>
        private void Release()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter((object)this, ref lockTaken);
                // Nothing to undo if Init never ran or the last handler was already removed.
                if (this.m_ConnectionPoint == null)
                    return;
                // Each listed helper was advised on this connection point, so each cookie is
                // unadvised once.
                foreach (_DPlayerMSEvents_SinkHelper eventSinkHelper in this.m_aEventSinkHelpers)
                    this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                // Reached only after every Unadvise has returned. If one throws, the rest are
                // skipped and the catch below takes over.
                Marshal.ReleaseComObject((object)this.m_ConnectionPoint);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Releases the subscriptions now, then suppresses finalization so the finalizer will not
        /// call Release again later.
        /// </summary>
        public void Dispose()
        {
          this.Release();
          GC.SuppressFinalize((object) this);
        }
    }

    /// <summary>
    /// Managed view of the COM control class. ComImport means creating it activates the COM object
    /// with this Guid as its class id, and every extern member forwards to that object. The
    /// ComSourceInterfaces string names the event interface in the attribute's null-separated,
    /// double-null-ended list format.
    /// </summary>
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0DFF6E5B-9AE2-4731-9555-4A2F102E48A2")]
    [ComSourceInterfaces("PlayerMSLib._DPlayerMSEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class PlayerMSClass : _DPlayerMS, PlayerMS, _DPlayerMSEvents_Event
    {
        /// <summary>
        /// Each DispId gives the dispatch member id used for the call. The properties take ids 1 to
        /// 9, and their InternalCall accessors have no managed body.
        /// </summary>
        [DispId(1)]
        public virtual extern long CTime { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(2)]
        public virtual extern long Duration { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// Declared as a byte, so values outside 0 to 255 cannot be passed from managed code.
        /// </summary>
        [DispId(3)]
        public virtual extern byte Volume { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(4)]
        public virtual extern bool Mute { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// A signed short, so this property can carry negative values, unlike the byte-typed
        /// properties around it.
        /// </summary>
        [DispId(5)]
        public virtual extern short Balance { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(6)]
        public virtual extern byte CountAudio { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// PlayState and LoadState are bytes whose meaning is defined by the control; nothing here
        /// interprets them.
        /// </summary>
        [DispId(7)]
        public virtual extern byte PlayState { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(8)]
        public virtual extern byte LoadState { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// An unsigned 32-bit value passed to the control as is.
        /// </summary>
        [DispId(9)]
        public virtual extern uint BackColorVideo { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// Extern events with no managed add or remove body; adding a handler is left to the
        /// runtime's COM event support.
        /// </summary>
        public virtual extern event _DPlayerMSEvents_CurrentTimeEventHandler CurrentTime;
        public virtual extern event _DPlayerMSEvents_StatusChangeEventHandler StatusChange;
        public virtual extern event _DPlayerMSEvents_ButtonDownLEventHandler ButtonDownL;
        public virtual extern event _DPlayerMSEvents_ButtonUpLEventHandler ButtonUpL;
        public virtual extern event _DPlayerMSEvents_ButtonDownREventHandler ButtonDownR;
        public virtual extern event _DPlayerMSEvents_ButtonUpREventHandler ButtonUpR;
        public virtual extern event _DPlayerMSEvents_MouseMoveEventHandler MouseMove;
        public virtual extern event _DPlayerMSEvents_ButtonDblLEventHandler ButtonDblL;
        public virtual extern event _DPlayerMSEvents_ButtonDblREventHandler ButtonDblR;

        /// <summary>
        /// Methods take ids 20 to 35. PreserveSig keeps the declared signature, so each bool comes
        /// straight from the control and the interop layer does not raise an exception for a failed
        /// call. Open passes pSourceVideo marshaled as IUnknown together with rtPos.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool Open(
            [MarshalAs(UnmanagedType.IUnknown), In] object pSourceVideo,
            [In] long rtPos);

        /// <summary>
        /// Returns the control's own success flag, so callers should check the bool rather than
        /// expect an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern bool Play();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern bool Pause();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern bool Stop();

        /// <summary>
        /// Passes rtPos unchanged; the unit and valid range are set by the control.
        /// </summary>
        [DispId(24)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SeekTo([In] long rtPos);

        /// <summary>
        /// lStep is a signed int, so the control is free to accept negative steps; this declaration
        /// does not restrict it.
        /// </summary>
        [DispId(25)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool Step([In] int lStep);

        /// <summary>
        /// SetAudio and GetAudioName take the same byte index; CountAudio reports how many audio
        /// entries the control has.
        /// </summary>
        [DispId(26)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SetAudio([In] byte bNum);

        /// <summary>
        /// The BSTR returned by the control is converted to a managed string by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(27)]
        public virtual extern string GetAudioName([In] byte bNum);

        /// <summary>
        /// Close has its own dispatch id, 28, separate from Stop, which is 23.
        /// </summary>
        [DispId(28)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool Close();

        [DispId(29)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool Repaint();

        [DispId(30)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool Flush();

        /// <summary>
        /// Width and height are shorts, so each is limited to the 16-bit signed range on the way
        /// in.
        /// </summary>
        [DispId(31)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SetSize([In] short width, [In] short height);

        /// <summary>
        /// All three are ref with In and Out marshaling, so the values written by the control come
        /// back in the caller's variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern bool GetCurrentTimeFrame(
          [In, Out] ref long start,
          [In, Out] ref long Stop,
          [In, Out] ref long now);

        /// <summary>
        /// SceneSearchStart and SceneSearchStop take no arguments and each reports success through
        /// its bool result.
        /// </summary>
        [DispId(33)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SceneSearchStart();

        [DispId(34)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SceneSearchStop();

        /// <summary>
        /// The last dispatch method, id 35; bRate is a byte handed to the control unchanged.
        /// </summary>
        [DispId(35)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool FastForward([In] byte bRate);
    }
}
