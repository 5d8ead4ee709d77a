namespace ConverterCommon.Models.Manager
{
    /// <summary>
    /// State of a conversion, download, upload or burn source. The code names each state in several
    /// ways; every other name stands for the same value as the first one of its line.
    /// </summary>
    public enum OperationState
    {
        NotStarted = 0, Default = NotStarted, None = NotStarted, Null = NotStarted, Idle = NotStarted, Unstarted = NotStarted,
        NotSpecified = NotStarted, Unknown = NotStarted, Waiting = NotStarted, Wait = NotStarted,
        Working = 1, Active = Working, InProgress = Working, Processing = Working, Running = Working, Busy = Working,
        Converting = Working, Burning = Working, Writing = Working, Verifying = Working, Preparing = Working, BeforeConvert = Working,
        Finalizing = 2, Finishing = Finalizing,
        Paused = 3, Pausing = Paused, Slow = Paused,
        Finished = 4, Completed = Finished, Done = Finished, done = Finished, finished = Finished, processed = Finished, Ended = Finished,
        Ready = Finished, Success = Finished, ConversionFinished = Finished,
        Error = 5, Failed = Error, ConversionError = Error, CompletedWithError = Error, SkippedBecauseOfFail = Error,
        Cancelling = 6, Canceling = Cancelling, Aborting = Cancelling,
        Cancelled = 7, Canceled = Cancelled, Cancel = Cancelled, Aborted = Cancelled, Stopped = Cancelled
    }
}
