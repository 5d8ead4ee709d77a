/*
 * Hosts a COM control, identified by the class id passed to the base constructor, as a Windows
 * Forms control through AxHost. AttachInterfaces stores the control's typed interface in ocx once
 * AxHost has created the COM object. Every property and method forwards to ocx, and throws
 * InvalidActiveXStateException while ocx is still null. CreateSink connects an
 * AxPlayerMSEventMulticaster to the control's _DPlayerMSEvents connection point, and DetachSink
 * disconnects it. The internal RaiseOn methods invoke the handler chains that the public events
 * maintain, and the small classes at the end carry each event's arguments as public fields.
 */
namespace AxPlayerMSLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.ComponentModel;
    
    
    /// <summary>
    /// The designer treats CurrentTime as the default event, ClsidAttribute names the COM class
    /// that AxHost hosts, and DesignTimeVisible lets the control appear on design surfaces.
    /// </summary>
    [DefaultEvent("CurrentTime")]
    [ClsidAttribute("{0dff6e5b-9ae2-4731-9555-4a2f102e48a2}")]
    [DesignTimeVisible(true)]
    public class AxPlayerMS : AxHost {
        
        /// <summary>
        /// Typed interface to the hosted COM object. It is null until AttachInterfaces succeeds,
        /// and it stays null if the cast there fails because that exception is swallowed. Every
        /// property and method checks it before use.
        /// </summary>
        private PlayerMSLib._DPlayerMS ocx;
        
        /// <summary>
        /// Sink object handed to the connection point in CreateSink. It is constructed with a
        /// reference back to this control.
        /// </summary>
        private AxPlayerMSEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Connection made in CreateSink, which DetachSink needs in order to disconnect. It is null
        /// if CreateSink never ran or failed before assigning it.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Backing delegate chains for the public events, one field per event. Each is null while
        /// nothing is subscribed, is changed only through the compare-exchange loops in the event
        /// accessors, and is read by the matching RaiseOn method.
        /// </summary>
        private _DPlayerMSEvents_CurrentTimeEventHandler _DPlayerMSEvents_CurrentTimeEvent;
        
        private _DPlayerMSEvents_StatusChangeEventHandler _DPlayerMSEvents_StatusChangeEvent;
        
        private _DPlayerMSEvents_ButtonDownLEventHandler _DPlayerMSEvents_ButtonDownLEvent;
        
        private _DPlayerMSEvents_ButtonUpLEventHandler _DPlayerMSEvents_ButtonUpLEvent;
        
        private _DPlayerMSEvents_ButtonDownREventHandler _DPlayerMSEvents_ButtonDownREvent;
        
        private _DPlayerMSEvents_ButtonUpREventHandler _DPlayerMSEvents_ButtonUpREvent;
        
        private _DPlayerMSEvents_MouseMoveEventHandler _DPlayerMSEvents_MouseMoveEvent;
        
        private _DPlayerMSEvents_ButtonDblLEventHandler _DPlayerMSEvents_ButtonDblLEvent;
        
        private _DPlayerMSEvents_ButtonDblREventHandler _DPlayerMSEvents_ButtonDblREvent;
        
        /// <summary>
        /// Passes the class id, written without braces, to AxHost, which uses it to create the COM
        /// object. Nothing here sets ocx, so the properties and methods cannot be used until
        /// AttachInterfaces has run.
        /// </summary>
        public AxPlayerMS() : 
                base("0dff6e5b-9ae2-4731-9555-4a2f102e48a2") {
        }
        
        /// <summary>
        /// Hidden from designer serialization, so the form designer writes no assignment for this
        /// value and it lives only in the running COM object. Both get and set forward to ocx under
        /// DispId 1.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(1)]
        public virtual long CTime {
            get {
                // Checked on every access rather than once, because ocx stays null until
                // AttachInterfaces runs and remains null if attaching failed. The exception names
                // the property and says whether a get or a set was attempted.
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CTime", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CTime;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CTime", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CTime = value;
            }
        }
        
        /// <summary>
        /// Forwarded both ways to ocx in the same way as CTime. The wrapper applies no range check,
        /// so any long, including a negative one, reaches the control unchanged.
        /// </summary>
        [DispId(2)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long Duration {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Duration", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Duration;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Duration", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Duration = value;
            }
        }
        
        /// <summary>
        /// Typed as byte, so only 0 through 255 can be passed. An out-of-range number fails at the
        /// caller's conversion, before it reaches this setter.
        /// </summary>
        [DispId(3)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual byte Volume {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Volume", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Volume;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Volume", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Volume = value;
            }
        }
        
        /// <summary>
        /// A boolean passed straight to and from ocx. The same null check guards reads as well as
        /// writes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(4)]
        public virtual bool Mute {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Mute", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Mute;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Mute", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Mute = value;
            }
        }
        
        /// <summary>
        /// A signed short, so the wrapper accepts -32768 through 32767. Any narrower range is left
        /// to the control.
        /// </summary>
        [DispId(5)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short Balance {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Balance", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Balance;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Balance", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Balance = value;
            }
        }
        
        /// <summary>
        /// Has a setter as well as a getter, and the wrapper forwards writes without checking them
        /// against anything. SetAudio and GetAudioName take the same byte type for their bNum
        /// argument.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(6)]
        public virtual byte CountAudio {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CountAudio", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CountAudio;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("CountAudio", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CountAudio = value;
            }
        }
        
        /// <summary>
        /// Raw byte from ocx. No enum or mapping is applied here, so callers compare it against
        /// numbers themselves.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(7)]
        public virtual byte PlayState {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PlayState", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PlayState;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PlayState", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PlayState = value;
            }
        }
        
        /// <summary>
        /// Like PlayState, this is read and assigned as an unconverted byte.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(8)]
        public virtual byte LoadState {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LoadState", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.LoadState;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("LoadState", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.LoadState = value;
            }
        }
        
        /// <summary>
        /// Unsigned 32-bit value forwarded as it stands. It is not translated to or from
        /// System.Drawing.Color.
        /// </summary>
        [DispId(9)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual uint BackColorVideo {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("BackColorVideo", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BackColorVideo;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("BackColorVideo", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BackColorVideo = value;
            }
        }
        
        /// <summary>
        /// Lock-free subscription: the accessor takes a snapshot of the field, builds a new
        /// combined delegate, and stores it only if the field still holds the snapshot. Delegates
        /// are immutable, so a lost race just rebuilds the chain from the value that
        /// CompareExchange returned.
        /// </summary>
        public event _DPlayerMSEvents_CurrentTimeEventHandler CurrentTime {
            add {
                _DPlayerMSEvents_CurrentTimeEventHandler eventHandler = _DPlayerMSEvents_CurrentTimeEvent;
                _DPlayerMSEvents_CurrentTimeEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_CurrentTimeEventHandler newEventHandler = ((_DPlayerMSEvents_CurrentTimeEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    // CompareExchange returns what the field held before the call. If another
                    // thread changed the field since the snapshot, that value differs from
                    // eventHandler2 and the loop repeats. Example: threads A and B both read null.
                    // A stores its handler. B's exchange fails and returns A's handler, so B
                    // retries and stores A followed by B.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_CurrentTimeEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            // Same retry loop, using Delegate.Remove. Removing a handler that is not subscribed
            // leaves the chain unchanged, and removing the last handler leaves the field null.
            remove {
                _DPlayerMSEvents_CurrentTimeEventHandler eventHandler = _DPlayerMSEvents_CurrentTimeEvent;
                _DPlayerMSEvents_CurrentTimeEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_CurrentTimeEventHandler newEventHandler = ((_DPlayerMSEvents_CurrentTimeEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_CurrentTimeEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        /// <summary>
        /// Same lock-free add and remove pattern as CurrentTime, applied to its own backing field.
        /// </summary>
        public event _DPlayerMSEvents_StatusChangeEventHandler StatusChange {
            add {
                _DPlayerMSEvents_StatusChangeEventHandler eventHandler = _DPlayerMSEvents_StatusChangeEvent;
                _DPlayerMSEvents_StatusChangeEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_StatusChangeEventHandler newEventHandler = ((_DPlayerMSEvents_StatusChangeEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_StatusChangeEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_StatusChangeEventHandler eventHandler = _DPlayerMSEvents_StatusChangeEvent;
                _DPlayerMSEvents_StatusChangeEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_StatusChangeEventHandler newEventHandler = ((_DPlayerMSEvents_StatusChangeEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_StatusChangeEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        /// <summary>
        /// Subscribing the same handler twice adds it twice, because Delegate.Combine keeps
        /// duplicates. One remove then drops only the last occurrence.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDownLEventHandler ButtonDownL {
            add {
                _DPlayerMSEvents_ButtonDownLEventHandler eventHandler = _DPlayerMSEvents_ButtonDownLEvent;
                _DPlayerMSEvents_ButtonDownLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDownLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDownLEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDownLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonDownLEventHandler eventHandler = _DPlayerMSEvents_ButtonDownLEvent;
                _DPlayerMSEvents_ButtonDownLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDownLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDownLEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDownLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        public event _DPlayerMSEvents_ButtonUpLEventHandler ButtonUpL {
            add {
                _DPlayerMSEvents_ButtonUpLEventHandler eventHandler = _DPlayerMSEvents_ButtonUpLEvent;
                _DPlayerMSEvents_ButtonUpLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonUpLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonUpLEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonUpLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonUpLEventHandler eventHandler = _DPlayerMSEvents_ButtonUpLEvent;
                _DPlayerMSEvents_ButtonUpLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonUpLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonUpLEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonUpLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        public event _DPlayerMSEvents_ButtonDownREventHandler ButtonDownR {
            add {
                _DPlayerMSEvents_ButtonDownREventHandler eventHandler = _DPlayerMSEvents_ButtonDownREvent;
                _DPlayerMSEvents_ButtonDownREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDownREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDownREventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDownREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonDownREventHandler eventHandler = _DPlayerMSEvents_ButtonDownREvent;
                _DPlayerMSEvents_ButtonDownREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDownREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDownREventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDownREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        public event _DPlayerMSEvents_ButtonUpREventHandler ButtonUpR {
            add {
                _DPlayerMSEvents_ButtonUpREventHandler eventHandler = _DPlayerMSEvents_ButtonUpREvent;
                _DPlayerMSEvents_ButtonUpREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonUpREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonUpREventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonUpREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonUpREventHandler eventHandler = _DPlayerMSEvents_ButtonUpREvent;
                _DPlayerMSEvents_ButtonUpREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonUpREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonUpREventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonUpREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        /// <summary>
        /// Named MouseMoveEvent rather than MouseMove, which keeps it separate from the MouseMove
        /// event that Control already declares. Handlers receive _DPlayerMSEvents_MouseMoveEvent
        /// arguments, not MouseEventArgs.
        /// </summary>
        public event _DPlayerMSEvents_MouseMoveEventHandler MouseMoveEvent {
            add {
                _DPlayerMSEvents_MouseMoveEventHandler eventHandler = _DPlayerMSEvents_MouseMoveEvent;
                _DPlayerMSEvents_MouseMoveEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_MouseMoveEventHandler newEventHandler = ((_DPlayerMSEvents_MouseMoveEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_MouseMoveEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_MouseMoveEventHandler eventHandler = _DPlayerMSEvents_MouseMoveEvent;
                _DPlayerMSEvents_MouseMoveEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_MouseMoveEventHandler newEventHandler = ((_DPlayerMSEvents_MouseMoveEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_MouseMoveEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        /// <summary>
        /// As with every event here, the accessors never touch ocx. A handler added before the COM
        /// object exists is kept in the backing field and is invoked whenever the matching RaiseOn
        /// method runs later.
        /// </summary>
        public event _DPlayerMSEvents_ButtonDblLEventHandler ButtonDblL {
            add {
                _DPlayerMSEvents_ButtonDblLEventHandler eventHandler = _DPlayerMSEvents_ButtonDblLEvent;
                _DPlayerMSEvents_ButtonDblLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDblLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDblLEventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDblLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonDblLEventHandler eventHandler = _DPlayerMSEvents_ButtonDblLEvent;
                _DPlayerMSEvents_ButtonDblLEventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDblLEventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDblLEventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDblLEvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        public event _DPlayerMSEvents_ButtonDblREventHandler ButtonDblR {
            add {
                _DPlayerMSEvents_ButtonDblREventHandler eventHandler = _DPlayerMSEvents_ButtonDblREvent;
                _DPlayerMSEvents_ButtonDblREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDblREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDblREventHandler)(System.Delegate.Combine(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDblREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
            remove {
                _DPlayerMSEvents_ButtonDblREventHandler eventHandler = _DPlayerMSEvents_ButtonDblREvent;
                _DPlayerMSEvents_ButtonDblREventHandler eventHandler2;
                
                do {
                    eventHandler2 = eventHandler;
                    _DPlayerMSEvents_ButtonDblREventHandler newEventHandler = ((_DPlayerMSEvents_ButtonDblREventHandler)(System.Delegate.Remove(eventHandler2, value)));
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref _DPlayerMSEvents_ButtonDblREvent, newEventHandler, eventHandler2);
                }
                while (((object)(eventHandler) != (object)(eventHandler2)));
            }
        }
        
        /// <summary>
        /// Every method below has the same shape: it refuses with InvalidActiveXStateException
        /// while ocx is null, then returns whatever the COM call returns. A false result is not
        /// interpreted or retried.
        /// </summary>
        public virtual bool Flush() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Flush", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Flush();
            return retVal;
        }
        
        /// <summary>
        /// Width and height are shorts, so values above 32767 cannot be passed. This call does not
        /// change the bounds of the hosting Control itself.
        /// </summary>
        public virtual bool SetSize(short width, short height) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SetSize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SetSize(width, height);
            return retVal;
        }
        
        /// <summary>
        /// The three ref arguments are handed to ocx by reference, so whatever the control writes
        /// into them ends up in the caller's variables. Their values before the call are also
        /// visible to the control.
        /// </summary>
        public virtual bool GetCurrentTimeFrame(ref long start, ref long stop, ref long now) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetCurrentTimeFrame", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.GetCurrentTimeFrame(ref start, ref stop, ref now);
            return retVal;
        }
        
        /// <summary>
        /// The wrapper keeps no record of whether a search is running, so SceneSearchStart and
        /// SceneSearchStop reach the control in whatever order callers use.
        /// </summary>
        public virtual bool SceneSearchStart() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SceneSearchStart", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SceneSearchStart();
            return retVal;
        }
        
        public virtual bool SceneSearchStop() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SceneSearchStop", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SceneSearchStop();
            return retVal;
        }
        
        /// <summary>
        /// bRate is a byte and is forwarded without any check.
        /// </summary>
        public virtual bool FastForward(byte bRate) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("FastForward", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.FastForward(bRate);
            return retVal;
        }
        
        /// <summary>
        /// pSourceVideo is typed object, so any value, including null, reaches the control as it
        /// stands. rtPos is forwarded unchanged as the second argument.
        /// </summary>
        public virtual bool Open(object pSourceVideo, long rtPos) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Open", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Open(pSourceVideo, rtPos);
            return retVal;
        }
        
        /// <summary>
        /// Play, Pause and Stop keep no play state of their own. PlayState reads back whatever the
        /// control reports.
        /// </summary>
        public virtual bool Play() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Play", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Play();
            return retVal;
        }
        
        public virtual bool Pause() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Pause", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Pause();
            return retVal;
        }
        
        public virtual bool Stop() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Stop", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Stop();
            return retVal;
        }
        
        /// <summary>
        /// rtPos has the same long type as the rtPos argument of Open and the CTime and Duration
        /// properties. No conversion between them is applied here.
        /// </summary>
        public virtual bool SeekTo(long rtPos) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SeekTo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SeekTo(rtPos);
            return retVal;
        }
        
        /// <summary>
        /// lStep is a signed int, so negative values are passed through as well.
        /// </summary>
        public virtual bool Step(int lStep) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Step", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Step(lStep);
            return retVal;
        }
        
        public virtual bool SetAudio(byte bNum) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SetAudio", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SetAudio(bNum);
            return retVal;
        }
        
        /// <summary>
        /// The string comes back from the control unchanged. The wrapper does not check bNum
        /// against CountAudio.
        /// </summary>
        public virtual string GetAudioName(byte bNum) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetAudioName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.GetAudioName(bNum);
            return retVal;
        }
        
        /// <summary>
        /// Acts only through the control. It does not dispose this wrapper, detach the event sink
        /// or clear ocx, so the properties and methods still forward to the control afterward.
        /// </summary>
        public virtual bool Close() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Close", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Close();
            return retVal;
        }
        
        /// <summary>
        /// Calls the control's own repaint method rather than Control.Invalidate, and returns the
        /// control's result.
        /// </summary>
        public virtual bool Repaint() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Repaint", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.Repaint();
            return retVal;
        }
        
        /// <summary>
        /// AxHost calls this override to connect events. The multicaster must exist before the
        /// cookie, because ConnectionPointCookie registers it on ocx as the sink for the
        /// _DPlayerMSEvents interface, so this step relies on ocx having been set by
        /// AttachInterfaces. Any failure is swallowed, which leaves the control usable but with no
        /// connection for incoming events, and may leave cookie null.
        /// </summary>
        protected override void CreateSink() {
            try {
                this.eventMulticaster = new AxPlayerMSEventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(PlayerMSLib._DPlayerMSEvents));
            }
            catch {
            }
        }
        
        /// <summary>
        /// Disconnects the sink registered in CreateSink. If cookie is null because CreateSink
        /// failed, the resulting NullReferenceException is absorbed by the empty catch, as is any
        /// error thrown by Disconnect.
        /// </summary>
        protected override void DetachSink() {
            try {
                this.cookie.Disconnect();
            }
            catch {
            }
        }
        
        /// <summary>
        /// AxHost calls this after creating the COM object. GetOcx returns the object, and the cast
        /// binds ocx to the _DPlayerMS interface. If the object lacks that interface, the
        /// InvalidCastException is swallowed and ocx stays null, so every property and method
        /// throws InvalidActiveXStateException instead.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                this.ocx = ((PlayerMSLib._DPlayerMS)(this.GetOcx()));
            }
            catch {
            }
        }
        
        /// <summary>
        /// Internal entry point for delivering a CurrentTime notification. It invokes every handler
        /// in the chain in subscription order with the given sender and arguments, and does nothing
        /// when no handler is subscribed. An exception from a handler stops the remaining handlers
        /// and propagates to the caller.
        /// </summary>
        internal void RaiseOnCurrentTime(object sender, _DPlayerMSEvents_CurrentTimeEvent e) {
            if ((_DPlayerMSEvents_CurrentTimeEvent != null)) {
                _DPlayerMSEvents_CurrentTimeEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Same null check and invocation as RaiseOnCurrentTime, for the StatusChange chain.
        /// </summary>
        internal void RaiseOnStatusChange(object sender, _DPlayerMSEvents_StatusChangeEvent e) {
            if ((_DPlayerMSEvents_StatusChangeEvent != null)) {
                _DPlayerMSEvents_StatusChangeEvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonDownL(object sender, _DPlayerMSEvents_ButtonDownLEvent e) {
            if ((_DPlayerMSEvents_ButtonDownLEvent != null)) {
                _DPlayerMSEvents_ButtonDownLEvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonUpL(object sender, _DPlayerMSEvents_ButtonUpLEvent e) {
            if ((_DPlayerMSEvents_ButtonUpLEvent != null)) {
                _DPlayerMSEvents_ButtonUpLEvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonDownR(object sender, _DPlayerMSEvents_ButtonDownREvent e) {
            if ((_DPlayerMSEvents_ButtonDownREvent != null)) {
                _DPlayerMSEvents_ButtonDownREvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonUpR(object sender, _DPlayerMSEvents_ButtonUpREvent e) {
            if ((_DPlayerMSEvents_ButtonUpREvent != null)) {
                _DPlayerMSEvents_ButtonUpREvent(sender, e);
            }
        }
        
        /// <summary>
        /// Raises the MouseMoveEvent chain only. The inherited MouseMove event and Control's
        /// OnMouseMove are not called from here.
        /// </summary>
        internal void RaiseOnMouseMoveEvent(object sender, _DPlayerMSEvents_MouseMoveEvent e) {
            if ((_DPlayerMSEvents_MouseMoveEvent != null)) {
                _DPlayerMSEvents_MouseMoveEvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonDblL(object sender, _DPlayerMSEvents_ButtonDblLEvent e) {
            if ((_DPlayerMSEvents_ButtonDblLEvent != null)) {
                _DPlayerMSEvents_ButtonDblLEvent(sender, e);
            }
        }
        
        internal void RaiseOnButtonDblR(object sender, _DPlayerMSEvents_ButtonDblREvent e) {
            if ((_DPlayerMSEvents_ButtonDblREvent != null)) {
                _DPlayerMSEvents_ButtonDblREvent(sender, e);
            }
        }
    }
    
    /// <summary>
    /// Argument holder for CurrentTime. The constructor copies both values into mutable public
    /// fields, and the same instance goes to every handler in a chain, so a handler that changes a
    /// field changes what later handlers see.
    /// </summary>
    public class _DPlayerMSEvents_CurrentTimeEvent {
        
        /// <summary>
        /// Both fields are longs copied from the constructor. No unit or relation between them is
        /// enforced here.
        /// </summary>
        public long rtNow;
        
        public long rtDur;
        
        public _DPlayerMSEvents_CurrentTimeEvent(long rtNow, long rtDur) {
            this.rtNow = rtNow;
            this.rtDur = rtDur;
        }
    }
    
    /// <summary>
    /// Holds lNum and lValue exactly as given. Nothing here gives meaning to either number.
    /// </summary>
    public class _DPlayerMSEvents_StatusChangeEvent {
        
        public int lNum;
        
        public int lValue;
        
        public _DPlayerMSEvents_StatusChangeEvent(int lNum, int lValue) {
            this.lNum = lNum;
            this.lValue = lValue;
        }
    }
    
    /// <summary>
    /// The mouse argument holders from here on all share this shape: nFlags and the x and y
    /// coordinates, stored unchanged. None of them is converted into a MouseEventArgs or a Point.
    /// </summary>
    public class _DPlayerMSEvents_ButtonDownLEvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonDownLEvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    public class _DPlayerMSEvents_ButtonUpLEvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonUpLEvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    public class _DPlayerMSEvents_ButtonDownREvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonDownREvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    public class _DPlayerMSEvents_ButtonUpREvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonUpREvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    /// <summary>
    /// Although its fields match the button event classes, this is an unrelated type, so an
    /// instance of one event's arguments cannot be passed where another event's arguments are
    /// expected.
    /// </summary>
    public class _DPlayerMSEvents_MouseMoveEvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_MouseMoveEvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    public class _DPlayerMSEvents_ButtonDblLEvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonDblLEvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
    
    public class _DPlayerMSEvents_ButtonDblREvent {
        
        public uint nFlags;
        
        public int x;
        
        public int y;
        
        public _DPlayerMSEvents_ButtonDblREvent(uint nFlags, int x, int y) {
            this.nFlags = nFlags;
            this.x = x;
            this.y = y;
        }
    }
}
