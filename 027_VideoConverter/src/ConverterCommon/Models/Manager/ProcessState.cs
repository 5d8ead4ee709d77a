namespace ConverterCommon.Models.Manager
{
    /// <summary>
    /// State shown on a job's row. The code names each state in several ways; every other name
    /// stands for the same value as the first one of its line.
    /// </summary>
    public enum ProcessState
    {
        None = 0, Default = None, Pending = None, Wait = None, Waiting = None,
        WaitingDownload, WaitingForBurning, WaitingForErasing,
        Preparing, PrepareToStart = Preparing, PrepareToDownload = Preparing, Initializing = Preparing, Analysing = Preparing, Prepared = Preparing,
        PrepareToBurn, PreparingToBurn = PrepareToBurn, ReadyToBurn = PrepareToBurn,
        Downloading, Downloaded, DownloadingCompleted = Downloaded,
        ConvertDownload, ConvertUploadDownload, UploadDownload,
        Converting, InProcess = Converting, CurrentConverting, Converted, ConvertingDone = Converted,
        Uploading, Uploaded,
        Erasing, EraseBeforeBurning, FinishedErasing,
        Burning, Burned, BurnedCopy, BurningStopped, Finalizing, Saving, Saved,
        Paused, Pause = Paused,
        Cancelling, Aborting = Cancelling,
        Cancelled, Canceled = Cancelled,
        Finished, Completed = Finished, Done = Finished, Success = Finished, Approved = Finished, Ready = Finished,
        Error, Failed = Error, ErrorConversion, ErrorConvert = ErrorConversion, ErrorDownload, ErrorUpload, ErrorNotSupportedFormat
    }
}
