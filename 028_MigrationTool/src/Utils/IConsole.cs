/*
 * Abstracts writing one line of text to output.
 */
namespace MigrationTool.Utils
{
    public interface IConsole
    {
        void WriteLine(string message);
    }
}
