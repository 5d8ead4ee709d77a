/*
 * Supplies a new random file path inside the temporary folder.
 */
namespace DownloaderCommon
{
    public interface IMediaPathCreator
    {
        string CreateRandomPathInTempFolder();
    }
}
