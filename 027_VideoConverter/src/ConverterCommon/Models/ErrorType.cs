namespace ConverterCommon.Models
{
    /// <summary>
    /// Why a conversion job failed.
    /// </summary>
    public enum ErrorType
    {
        None = 0, NoError = None,
        NoFile,
        CorruptedSource,
        FailOutputDirectory,
        ConversionError,
        NoSpaceOnTargetDisk,
        NoSpaceOnTempDisk,
        CanNotCreateOutputDirectory = FailOutputDirectory, CantCreateFiles = FailOutputDirectory, FailedToCreateTempFolder = FailOutputDirectory
    }
}
