/*
 * Wraps the FoxSDK burner in one shared instance that erases discs and burns a DVD-Video folder,
 * keeping a state and a percentage that callers read through properties. Burn adds the folder to
 * the SDK project and starts a 50 ms DispatcherTimer, and that tick subscribes to the burn-done
 * event and calls Prepare and Burn. The SDK callbacks update m_State and m_Progress, and the
 * job-done callback reads m_State to decide whether to raise EraseFinished or BurnFinished. Cancel
 * sets m_Cancelled, which makes the done handlers and the timer tick record Cancelled instead of a
 * result. CheckDiscProperties works on its own and sorts the inserted medium into DiscState, a
 * layer flag and a display string.
 */
using System;
using System.Linq;
using System.Windows.Threading;

using FoxSDK;
using System.Diagnostics;
using System.IO;

namespace VideoConverter.Models
{
    public class Burner
    {
        /// <summary>
        /// OnJobDoneEvent raises EraseFinished for Erased and EraseError, BurnFinished for Burned
        /// and BurnError, and one of the two for Cancelled; Null, Erasing, Burning and Finalizing
        /// raise nothing.
        /// </summary>
        public enum BurnerState
        {
            Null,
            Erasing,
            EraseError,
            Erased,
            Burning,
            BurnError,
            Burned,
            Cancelled,
            Finalizing
        }

        /// <summary>
        /// Set only by CheckDiscProperties; DVDFullR and DVDFullRW split used discs by the
        /// medium-type list tested there.
        /// </summary>
        public enum DiscState
        {
            NoDisc,
            DVDEmpty,
            DVDFullR,
            DVDFullRW,
            NotDVD
        }

        public FoxSDK.Burner FoxBurner
        {
            get { return m_Burner; }
        }

        /// <summary>
        /// Static and created only in the private constructor, so as long as CreateBurner is the
        /// way in, one SDK burner serves the whole program.
        /// </summary>
        private static FoxSDK.Burner m_Burner;
        private static Burner _this;

        private BurnerState m_State;
        /// <summary>
        /// Written by the SDK callbacks and read through Progress; volatile keeps each read from
        /// using a cached value.
        /// </summary>
        private volatile int m_Progress;
        /// <summary>
        /// Tick is StartBurning, which stops the timer first, so each Burn call starts at most one
        /// burn.
        /// </summary>
        private DispatcherTimer m_Timer;

        private bool m_IsDouble;
        private DiscState m_CurrentDiscState;

        /// <summary>
        /// Holds 0 or 1: Cancel sets it to 1, and Init, Burn and Erase clear it; the done handlers
        /// and StartBurning test it for 1.
        /// </summary>
        private volatile int m_Cancelled;

        /// <summary>
        /// Lazy singleton: the first call builds the instance, and every later call returns that
        /// same object.
        /// </summary>
        public static Burner CreateBurner()
        {
            if (_this == null)
            {
				_this = new Burner();   
			}
            return _this;
        }

        private Burner()
        {
            m_Burner = new FoxSDK.Burner();
            m_Burner.Initialize("YOUR-FOXSDK-LICENSE-KEY", ASPIInterface.ASPI, true);
            m_Burner.Language = "Default";

            m_Burner.CreateProject(ProjectType.DVDV);
            m_Burner.Options.TestBurn = false;          //real burn
            m_Burner.Options.PerformOPC = false;        //disable OPC
            m_Burner.Options.Joliet = true;             //enable Joliet filesystem
            m_Burner.Options.RockRidge = false;         //Linux
            m_Burner.Options.EjectAfterBurn = true;      //open tray after burn
            m_Burner.Options.CacheSize = 2 * (1024 * 1024); // 2Mb
            m_Burner.Options.VerifyAfterBurn = false;    //verify written media

            // These three handlers stay attached for the object's lifetime, while BurnDoneEvent
            // and EraseDoneEvent are attached for each operation.
            FoxBurner.ProcessEvent += this.OnProcessEvent;
            FoxBurner.FinalizeEvent += this.OnFinalizeEvent;
            FoxBurner.JobDoneEvent += this.OnJobDoneEvent;      

            m_Timer = new DispatcherTimer();
            m_Timer.Tick += this.StartBurning;
            m_Timer.Interval = TimeSpan.FromMilliseconds(50);
        }

        public BurnerState State
        {
            get { return m_State; }
        }

        public int Progress
        {
            get { return m_Progress; }
        }

        public bool IsDoubeDisc
        {
            get { return m_IsDouble; }
        }

        public DiscState CurrentDiscState
        {
            get { return m_CurrentDiscState; }
        }

        public String DiscProperties { get; set; }

        /// <summary>
        /// True once Cancel has run since the last reset by Init, Burn or Erase.
        /// </summary>
        public bool CancelAfterErase // volatile
        {
            get { return (m_Cancelled != 0) ? true : false; } 
        }

        /// <summary>
        /// Clears the SDK project, the state and the cancel flag; progress, disc state and
        /// DiscProperties keep their values.
        /// </summary>
        public void Init()
        {
            m_Burner.ClearAll();
            m_State = BurnerState.Null;
            m_Cancelled = 0;
        }

        /// <summary>
        /// Returns before any burning happens; the result arrives later through State, Progress and
        /// BurnFinished. State becomes Burning first, so a Cancel in the 50 ms before the tick
        /// calls Abort, and StartBurning then sees the flag and raises BurnFinished itself.
        /// </summary>
        public void Burn(string DVDFolder, string VolumeLabel)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burn", "Burner");

            m_Cancelled = 0;
            m_Progress = 0;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burn Progress " + m_Progress.ToString(), "Burner");
            m_State = BurnerState.Burning;
            // Given C:\Movie where only C:\Movie\VIDEO_TS\VIDEO_TS.IFO exists, DVDFolder becomes
            // C:\Movie\VIDEO_TS and goes under \VIDEO_TS; if neither folder holds the file,
            // DVDFolder becomes an empty string.
            DVDFolder = IsVideoTsFolder(DVDFolder);

            string targetTSFolder = "";
            // A source folder holding VIDEO_TS.IFO is placed under \VIDEO_TS on the disc.
            // Any other path goes to the disc root.
            if (File.Exists(Path.Combine(DVDFolder, "VIDEO_TS.IFO")))
                targetTSFolder = "\\VIDEO_TS";
            else
                targetTSFolder = "\\";

            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "DVD folder to burn: " + DVDFolder, "Burner");

            // A false return sets BurnError and returns before the timer starts, so StartBurning
            // does not run and no BurnFinished is raised for this call.
            if (!FoxBurner.AddDir(DVDFolder, targetTSFolder, "*", FoxSDK.FileAttributes.Normal | FoxSDK.FileAttributes.Hidden | FoxSDK.FileAttributes.ReadOnly | FoxSDK.FileAttributes.Archive | FoxSDK.FileAttributes.Offline | FoxSDK.FileAttributes.Temporary, true, SavePathOption.NoPath))
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, "Burn error = Can't read dvd folder", "Burner");
                m_State = BurnerState.BurnError;
                return;
            }

            // Set before the timer starts, so the label is in place by the time StartBurning calls
            // Prepare.
            FoxBurner.Options.VolumeLabel = VolumeLabel;
            m_Timer.Start();
        }

        /// <summary>
        /// Returns the path if it holds VIDEO_TS.IFO, else its VIDEO_TS subfolder if that holds it,
        /// else an empty string.
        /// </summary>
        private string IsVideoTsFolder(string path)
        {
            if (File.Exists(Path.Combine(path, "VIDEO_TS.IFO")))
                return path;

            path = Path.Combine(path, "VIDEO_TS");
            if (File.Exists(Path.Combine(path, "VIDEO_TS.IFO")))
                return path;

            return "";
        }

        /// <summary>
        /// Unlike Burn, starts the SDK erase at once; the outcome comes back through
        /// OnEraseDoneEvent and then EraseFinished.
        /// </summary>
        public void Erase()
        {
            // Removed again in OnEraseDoneEvent, so the handler serves one erase.
            FoxBurner.EraseDoneEvent += OnEraseDoneEvent;

            m_Cancelled = 0;
            m_Progress = 0;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Erase Progress " + m_Progress.ToString(), "Burner");
            m_State = BurnerState.Erasing;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
            FoxBurner.Erase(true, false);
        }

        public delegate void ProcessFinishedHandler();

        public event ProcessFinishedHandler EraseFinished;
        public event ProcessFinishedHandler BurnFinished;

        /// <summary>
        /// True when a Cancelled state came from a burn and false when it came from an erase, so
        /// OnJobDoneEvent picks BurnFinished or EraseFinished.
        /// </summary>
        private bool m_BurnCancelled;

        private void OnEraseDoneEvent(Object sender, EraseDoneEventArgs e)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "OnEraseDoneEvent", "Burner");
            FoxBurner.EraseDoneEvent -= OnEraseDoneEvent;

            // On a cancelled erase, Progress is not set to 100.
            if (m_Cancelled == 1)
            {
                m_BurnCancelled = false;
                m_State = BurnerState.Cancelled;
                return;
            }

            // An empty error string counts as success, and any text counts as failure; Progress is
            // set to 100 in both cases.
            if (e.m_strError.Length > 0)
            {
                m_State = BurnerState.EraseError;
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, e.m_strError, "Burner");
            }
            else
            {
                m_State = BurnerState.Erased;
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
            }

            m_Progress = 100;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Erase Progress " + m_Progress.ToString(), "Burner");
        }


        /// <summary>
        /// Only maps the state left by the done handlers or StartBurning to an event; a state such
        /// as Burning or Finalizing matches no case and raises nothing.
        /// </summary>
        private void OnJobDoneEvent(Object sender, EventArgs e)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "OnJobDoneEvent", "Burner");

            switch (m_State)
            {
                case BurnerState.EraseError:
                case BurnerState.Erased:
                    if (this.EraseFinished != null)
                        this.EraseFinished();
                    break;
                case BurnerState.BurnError:
                case BurnerState.Burned:
                    if (this.BurnFinished != null)
                        this.BurnFinished();
                    break;
                case BurnerState.Cancelled:
                    // When Cancel sets Cancelled directly, outside Burning or Erasing,
                    // m_BurnCancelled keeps its earlier value, and that value chooses the event.
                    if (m_BurnCancelled)
                    {
                        if (this.BurnFinished != null)
                            this.BurnFinished();
                    }
                    else
                    {
                        if (this.EraseFinished != null)
                            this.EraseFinished();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors OnEraseDoneEvent for burns: it detaches itself, records Cancelled with
        /// m_BurnCancelled set to true, or sets BurnError or Burned and Progress 100.
        /// </summary>
        private void OnBurnDoneEvent(Object sender, BurnDoneEventArgs e)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "OnBurnDoneEvent", "Burner");
            FoxBurner.BurnDoneEvent -= OnBurnDoneEvent;

            if (m_Cancelled == 1)
            {
                m_BurnCancelled = true;
                m_State = BurnerState.Cancelled;
                return;
            }

            if (e.m_strError.Length > 0)
            {
                m_State = BurnerState.BurnError;
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
                Trace.WriteLineIf(App.ATraceSwitch.TraceError, e.m_strError, "Burner");
            }
            else
            {
                m_State = BurnerState.Burned;
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
            }

            m_Progress = 100;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burn Progress " + m_Progress.ToString(), "Burner");
        }

        private void OnProcessEvent(Object sender, ProcessEventArgs e)
        {
            // Math.Max stops progress going backwards, and the cast truncates: with progress at 40
            // a report of 37.9 leaves 40, and 55.8 gives 55.
            m_Progress = Math.Max(m_Progress, (int)e.m_fPercent);
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner Progress " + m_Progress.ToString(), "Burner");
        }

        private void OnFinalizeEvent(Object sender, EventArgs e)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "OnFinalizeEvent", "Burner");
            // Progress goes back to 0 so that the Math.Max in OnProcessEvent can count up again
            // during finalizing.
            m_State = BurnerState.Finalizing;
            m_Progress = 0;
        }

        /// <summary>
        /// Runs once for each Burn, on the timer's dispatcher thread, and performs the actual SDK
        /// Prepare and Burn calls.
        /// </summary>
        private void StartBurning(Object obj, EventArgs e)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "StartBurning", "Burner");
            m_Timer.Stop();

            // When cancelled before the tick, the burn never starts and no done event follows,
            // so the state is set and BurnFinished is raised here.
            if (m_Cancelled == 1)
            {
                m_BurnCancelled = true;
                m_State = BurnerState.Cancelled;
                if (this.BurnFinished != null)
                    this.BurnFinished();
                return;
            }
            else
            {
                m_Progress = 0;
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burn Progress " + m_Progress.ToString(), "Burner");

                //subscribing
                FoxBurner.BurnDoneEvent += OnBurnDoneEvent;

                // A failure in Prepare or Burn sets BurnError and returns, and the SDK's last
                // error goes to the trace.
                if (!FoxBurner.Prepare())
                {
                    Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "FoxBurner.Prepare error: " + FoxBurner.GetLastError().ToString(), "Burner");
                    m_State = BurnerState.BurnError;
                    return;
                }

                if (!FoxBurner.Burn())
                {
                    Trace.WriteLineIf(App.ATraceSwitch.TraceError, "FoxBurner.Burn error: " + FoxBurner.GetLastError().ToString(), "Burner");
                    m_State = BurnerState.BurnError;
                    return;
                }
            }
        }

        /// <summary>
        /// Null medium info gives NoDisc and returns, with DiscProperties and m_IsDouble unchanged.
        /// For example, DVDPlusRW with UsedSize 0 gives DiscProperties "DVD+RW", m_IsDouble false
        /// and DVDEmpty.
        /// </summary>
        public void CheckDiscProperties()
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner.CheckDiscProperties", "Burner");

            MediumInfo info = FoxBurner.GetMediumInfo();
            if (info == null)
            {
                m_CurrentDiscState = DiscState.NoDisc;
                return;
            }

            //discover disc type
            if (info.TypeCode == MediumType.DVDPlusR)
                DiscProperties = "DVD+R";
            if (info.TypeCode == MediumType.DVDPlusRW)
                DiscProperties = "DVD+RW";
            if (info.TypeCode == MediumType.DVDRam)
                DiscProperties = "DVD-R";
            if (info.TypeCode == MediumType.DVDRWIncRestricted)
                DiscProperties = "DVD-RW";
            if (info.TypeCode == MediumType.DVDRWSeqRestricted)
                DiscProperties = "DVD-RW";
            if (info.TypeCode == MediumType.DVDRWovr)
                DiscProperties = "DVD-RW";
            if (info.TypeCode == MediumType.DVDPlusRDL)
                DiscProperties = "DVD+R " + MiroVia.DoubleLayer;
            if (info.TypeCode == MediumType.DVDPlusRWDL)
                DiscProperties = "DVD+RW " + MiroVia.DoubleLayer;
            if (info.TypeCode == MediumType.DVDMinusRDL)
                DiscProperties = "DVD-R " + MiroVia.DoubleLayer;
            
            //disc is DVD
            if (info.TypeCode == MediumType.DVDPlusR ||
                info.TypeCode == MediumType.DVDPlusRW ||
                info.TypeCode == MediumType.DVDRam ||
                info.TypeCode == MediumType.DVDRWIncRestricted ||
                info.TypeCode == MediumType.DVDRWSeqRestricted ||
                info.TypeCode == MediumType.DVDRWovr)
            {
                //single-layer DVD
                m_IsDouble = false;
            }
            else if (info.TypeCode == MediumType.DVDPlusRDL ||
                     info.TypeCode == MediumType.DVDPlusRWDL ||
                     info.TypeCode == MediumType.DVDMinusRDL)
            {
                //double-layer (DL) DVD
                m_IsDouble = true;
            }
            else
            {
                // Returns before the used-size check; m_IsDouble and DiscProperties keep their
                // earlier values, since no branch above matched.
                m_CurrentDiscState = DiscState.NotDVD;
                return;
            }

            //disc has data on it
            if (info.UsedSize > 0)
            {
                // A used disc of these four types becomes DVDFullR; a used DVDPlusRW,
                // DVDRWIncRestricted, DVDRWSeqRestricted, DVDRWovr or DVDPlusRWDL becomes
                // DVDFullRW.
                if (info.TypeCode == MediumType.DVDPlusR || info.TypeCode == MediumType.DVDRam || info.TypeCode == MediumType.DVDPlusRDL || info.TypeCode == MediumType.DVDMinusRDL)
                {
                    m_CurrentDiscState = DiscState.DVDFullR;
                }
                else
                {
                    m_CurrentDiscState = DiscState.DVDFullRW;
                }
            }
            else
                m_CurrentDiscState = DiscState.DVDEmpty;
        }

        public void Cancel()
        {
            // During Burning or Erasing the state is left for the done handler or StartBurning to
            // set; in any other state it becomes Cancelled at once.
            if (m_State == BurnerState.Burning || m_State == BurnerState.Erasing)
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "FoxBurner.Abort", "Burner");
                FoxBurner.Abort();
            }
            else
                m_State = BurnerState.Cancelled;

            // Set after Abort returns, in both branches.
            m_Cancelled = 1;
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "Burner state become " + m_State.ToString(), "Burner");
        }

        /// <summary>
        /// Returns the SDK's success flag and traces the SDK's last error on failure.
        /// </summary>
        public bool LockMedium(bool lockValue)
        {
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "LockMedium to " + lockValue, "Burner");

            if (!FoxBurner.LockMedium(lockValue))
            {
                Trace.WriteLineIf(App.ATraceSwitch.TraceWarning, "LockMedium failed: " + FoxBurner.GetLastError(), "Burner");
                return false;
            }
            Trace.WriteLineIf(App.ATraceSwitch.TraceInfo, "LockMedium success", "Burner");
            return true;
        }
    }
}
