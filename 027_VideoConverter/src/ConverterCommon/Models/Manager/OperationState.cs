namespace ConverterCommon.Models.Manager
{
    /// <summary>
    /// State of a conversion, download, upload or burn source. Some states have several names:
    /// every other name on a line stands for the first one. An unset source is Waiting (queued). A disc job's source
    /// Completed is done without a disc step; Finished is ready for it.
    /// </summary>
    public enum OperationState
    {
        Waiting = 0, Wait = Waiting,
        NotStarted = 1, Default = NotStarted, None = NotStarted, Null = NotStarted, Idle = NotStarted, Unstarted = NotStarted,
        NotSpecified = NotStarted, Unknown = NotStarted,
        Working = 2, Active = Working, InProgress = Working, Processing = Working, Running = Working, Busy = Working,
        Converting = Working, Burning = Working, Writing = Working, Verifying = Working, BeforeConvert = Working,
        Preparing = 3,
        Finalizing = 4, Finishing = Finalizing,
        Paused = 5, Pausing = Paused, Slow = Paused,
        Finished = 6, Done = Finished, done = Finished, finished = Finished, processed = Finished, Ended = Finished,
        Ready = Finished, Success = Finished, ConversionFinished = Finished,
        Error = 7, Failed = Error, ConversionError = Error, CompletedWithError = Error, SkippedBecauseOfFail = Error,
        Cancelling = 8, Canceling = Cancelling, Aborting = Cancelling,
        Cancelled = 9, Canceled = Cancelled, Cancel = Cancelled, Aborted = Cancelled,
        Stopped = 10,
        Completed = 11
    }
}
