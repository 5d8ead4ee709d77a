/*
 * Any piece of the request that can write itself URL-escaped.
 */
namespace MigrationTool.Analytics.Parameters
{
    public interface IParameter
    {
        string GetEscapedString();
    }
}
