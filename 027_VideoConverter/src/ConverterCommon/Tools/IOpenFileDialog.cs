namespace ConverterCommon.Tools
{
    /// <summary>
    /// An open-file dialog as the view models use it.
    /// </summary>
    public interface IOpenFileDialog
    {
        string[] FileNames { get; }

        bool? ShowDialog();
    }
}
