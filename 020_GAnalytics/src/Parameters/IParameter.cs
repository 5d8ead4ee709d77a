/*
 * Exposes a parameter's value as an already escaped string.
 */
namespace GAnalytics.Parameters
{
    public interface IParameter
    {
        string GetEscapedString();
    }
}
