namespace ConverterCommon.Services
{
    /// <summary>
    /// The prefix put before the names of the files and discs the program makes.
    /// </summary>
    public interface IPrefixProvider
    {
        string GetFileNamePrefix();
    }
}
