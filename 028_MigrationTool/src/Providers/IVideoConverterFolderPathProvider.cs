/*
 * Supplies the path of the video converter's folder.
 */
namespace MigrationTool.Providers
{
    public interface IVideoConverterFolderPathProvider
    {
        string GetFolderPath();
    }
}
