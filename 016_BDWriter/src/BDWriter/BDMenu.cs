namespace BDWriter
{
    /// <summary>
    /// The Blu-ray job as the converter polls it: its output folder, error state and progress
    /// (-1 when idle). The converter hands it no titles, so it stays idle.
    /// </summary>
    public class BDMenu
    {
        private BDState errorState = BDState.FM_OK;
        private int progress = -1;

        public string OutputDirectory { get; set; }

        public int GetProgress()
        {
            return this.progress;
        }

        public BDState getError()
        {
            return this.errorState;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Cancel()
        {
            this.progress = -1;
        }
    }
}
