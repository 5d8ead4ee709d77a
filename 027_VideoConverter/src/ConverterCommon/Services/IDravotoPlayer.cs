namespace ConverterCommon.Services
{
    /// <summary>
    /// The program's player, handed to the progress lines.
    /// </summary>
    public interface IDravotoPlayer
    {
    }
}
