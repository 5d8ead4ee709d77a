/*
 * Turns one input file into a disc structure with two BackgroundWorkers. The constructor validates
 * arguments and starts the opener, which opens the file on a worker thread. The opener's
 * completion handler collects the stream PIDs and starts the remuxer, which muxes into the output
 * directory with chapter points. errorState and progress are the shared state that callers poll
 * through getError and getProgress. Progress becomes -1 once remuxing ends or cancel is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BDWriter
{
    public class BDStructureManager
    {
        private const int ID_LENGTH = 5;
        /// <summary>
        /// Read as minutes by remuxer_DoWork.
        /// </summary>
        private const string DEFAULT_CHAPTER_LENGTH = "15";

        private string path;
        private string id;
        private string chapterLen;
        private BDStructure.PesFile inFile;
        private List<ushort> pidList;
        private TimeSpan length = new TimeSpan(0);

        private BDState errorState;
        private int progress;

        private string outputDirectory;
        private BackgroundWorker opener;
        private BackgroundWorker remuxer;

        private int frameRate;
        private uint duration;

        public BDStructureManager(string filename, string chapterLen, int outputIndex, string outputDirectory, int frameRate, uint duration)
        {
            this.frameRate = frameRate;
            this.duration = duration;

            // The workers are created before validation, so cancel can test them even when the
            // constructor returns early.
            initBW();
            if (initStructure(filename, chapterLen, outputIndex, outputDirectory) != BDState.FM_OK)
            {
                // On bad arguments no worker starts and progress stays 0, never reaching -1. Only
                // getError shows the failure.
                this.errorState = BDState.INPUT_PARAMS_ERROR;
                return;
            }

            createBDStructure();            
        }

        public int getProgress()
        {
            return this.progress;
        }
        public BDState getError()
        {
            return this.errorState;
        }

        public void cancel()
        {
            if ((opener != null) && (opener.IsBusy))
                opener.CancelAsync();
            if ((remuxer != null) && (remuxer.IsBusy))
                remuxer.CancelAsync();
            // Set at once, before the workers have stopped.
            this.progress = -1;
        }

        private void initBW()
        {
            // Opener init
            opener = new BackgroundWorker();
            remuxer = new BackgroundWorker();
            opener.WorkerReportsProgress = true;
            opener.WorkerSupportsCancellation = true;
            opener.DoWork += new DoWorkEventHandler(this.opener_DoWork);
            opener.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.opener_RunWorkerCompleted);
            // Remuxer init
            remuxer.WorkerReportsProgress = true;
            remuxer.WorkerSupportsCancellation = true;
            remuxer.DoWork += new DoWorkEventHandler(this.remuxer_DoWork);
            remuxer.ProgressChanged += new ProgressChangedEventHandler(this.remuxer_ProgressChanged);
            remuxer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.remuxer_RunWorkerCompleted);
        }


        private BDState initStructure(string filename, string chapterLen, int outputIndex, string outputDirectory)
        {
            if ((string.IsNullOrEmpty(filename)) ||
                (string.IsNullOrEmpty(outputDirectory)) ||
                (outputIndex < 0) || (outputIndex > 99999))
            {
                return BDState.INPUT_PARAMS_ERROR;
            }

            if (string.IsNullOrEmpty(chapterLen))
            {
                chapterLen = DEFAULT_CHAPTER_LENGTH;
            }

            this.path = filename;
            this.chapterLen = chapterLen;
            this.outputDirectory = outputDirectory;
            
            // For example, 42 becomes "00042".
            this.id = outputIndex.ToString("00000");

            return BDState.FM_OK;
        }

        private void createBDStructure()
        {
            // Both are reset before the opener starts, so a failure is reported only through later
            // handler writes.
            this.errorState = BDState.FM_OK;
            this.progress = 0;

            opener.RunWorkerAsync(this.path);
        }

        private void openFile(string filename)
        {
            // Any file opened earlier is closed before the new one replaces it.
            if (inFile != null)
            {
                this.inFile.CloseFile();
                this.inFile = null;
            }
            this.inFile = BDStructure.PesFile.OpenFile(filename, true, opener, frameRate);
        }

        #region opener_functions

        private void opener_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                openFile((string)e.Argument);
            }
            catch
            {
                // The exception is consumed here, so the completion handler sees it through
                // errorState rather than e.Error.
                errorState = BDState.CAN_NOT_OPEN_FILE;
            }
        }

        private void opener_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is replaced on every completion, including failed ones.
            pidList = new List<ushort>();

            if (e.Error != null)
            {
                errorState = BDState.CAN_NOT_OPEN_FILE;
                return;
            }

            if ((e.Result != null) && (e.Result is Exception))
            {
                errorState = BDState.CAN_NOT_OPEN_FILE;
                return;
            }

            if (errorState != BDState.FM_OK)
            {
                return;
            }
            // Kept as the reference length for the percentage in remuxer_ProgressChanged.
            this.length = inFile.VideoLength;
            BDStructure.StreamInfo[] streamInfos;
            streamInfos = inFile.StreamInfos;

            if (streamInfos == null)
            {
                errorState = BDState.CAN_NOT_OPEN_FILE;
                return;
            }

            foreach (BDStructure.StreamInfo streamInfo in streamInfos)
                pidList.Add(streamInfo.ElementaryPID);

            // The remuxer starts only after the file opened and stream info was found.
            remuxer.RunWorkerAsync();
        }
        #endregion

        #region remuxer_functions

        private void remuxer_DoWork(object sender, DoWorkEventArgs e)
        {
            BDStructure.Coordinator coordinator = new BDStructure.Coordinator();

            // chapterLen is in minutes; a non-numeric string throws here, outside the try block,
            // and remuxer_RunWorkerCompleted turns that into errorState.
            TimeSpan time = new TimeSpan(0, Convert.ToInt32(this.chapterLen), 0);
            // Both time points and auxTime are zero, and time carries the chapter length.
            TimeSpan auxTime = new TimeSpan(0, 0, 0);

            TimeSpan firstTimePoint = new TimeSpan(0, 0, 0);
            TimeSpan secondTimePoint = new TimeSpan(0, 0, 0);
            try
            {
                coordinator.StartMuxing(this.outputDirectory, remuxer, BDStructure.TsFileType.ContentFileM2TS,
                    this.pidList, firstTimePoint, secondTimePoint, true, true, false, inFile, null, auxTime, time, this.id, this.duration);
            }
            catch
            {
                this.errorState = BDState.CAN_NOT_REMUX_FILE;
            }
        }

        private void remuxer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is a TimeSpan taken as time still to go. With a 100 s length and 25 s
            // reported, progress is 75.
            TimeSpan timeChanged = (TimeSpan)e.UserState;
            TimeSpan processed = this.length - timeChanged;
            double processedSeconds = (processed.TotalSeconds);
            // Values outside [0, length) are ignored, so this handler never reports 100.
            if ((processedSeconds < this.length.TotalSeconds) && (processedSeconds >= 0))
            {
                this.progress = (int)((processedSeconds) / (this.length.TotalSeconds) * 100);
            }
        }

        private void remuxer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.errorState = BDState.CAN_NOT_REMUX_FILE;
            }
            // -1 marks the end whether or not the mux succeeded. getError tells the two apart.
            this.progress = -1;
        }
        #endregion

    }
}
