using System.Collections.Generic;

namespace Common.Advertising
{
    /// <summary>
    /// A request to the advertising server built up parameter by parameter; the answer is a list
    /// of "key=value" entries.
    /// </summary>
    public interface IRequester<out T>
    {
        T AddParameter(string name, string value);

        IEnumerable<string> GetSplittedResult();
    }
}
