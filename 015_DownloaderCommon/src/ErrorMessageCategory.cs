/*
 * Categories of task failure; every member except the last carries a LocalizableDescription
 * attribute naming a resource key.
 */
namespace DownloaderCommon
{
    /// <summary>
    /// Перечисление, представляющее типы ошибок
    /// </summary>
    public enum ErrorMessageCategory
    {
        /// <summary>
        /// Unknown is declared first, so its underlying value is 0 and it is the default value of
        /// this enum.
        /// </summary>
        [LocalizableDescription("TaskErrorUnknown")]
        Unknown,
        [LocalizableDescription("TaskErrorWrongProxyProblem")]
        WrongProxy,
        [LocalizableDescription("TaskErrorConnectionProblem")]
        ConnectionProblems,
        [LocalizableDescription("TaskErrorExtractProblem")]
        CannotExtractAudio,
        [LocalizableDescription("TaskErrorConverterProblem")]
        ConversionFailed,
        [LocalizableDescription("TaskErrorDirectoryProblem")]
        CannotCreateDirectory,
        [LocalizableDescription("TaskErrorSaveFileProblem")]
        CannotSave,
        [LocalizableDescription("TaskErrorVideoNotFound")]
        NoVideoFound,
        [LocalizableDescription("TaskErrorNotEnoughFreeSpace")]
        NotEnoughFreeSpaceError,
        [LocalizableDescription("TaskErrorDetectProblem")]
        DetectError,
        [LocalizableDescription("TaskErrorDetectProblemPrivateVideo")]
        DetectErrorPrivateVideo,
        /// <summary>
        /// InitializationError is the only member without a LocalizableDescription attribute.
        /// </summary>
        InitializationError
    }
}
