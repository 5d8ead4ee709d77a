namespace ConverterCommon.Services
{
    /// <summary>
    /// Shows the progress window of the job a settings dialog has just started.
    /// </summary>
    public interface IConversionProgressUiService
    {
        void ShowProgress();
    }
}
