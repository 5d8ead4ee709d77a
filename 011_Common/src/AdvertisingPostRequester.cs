using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Common.Advertising;

namespace Common
{
    /// <summary>
    /// Posts its parameters to the advertising server (Url) and splits the answer into its "key=value" lines.
    /// </summary>
    public class AdvertisingPostRequester : IRequester<AdvertisingPostRequester>
    {
        private readonly NameValueCollection _parameters = new NameValueCollection();

        public static string Url { get; set; } = "http://localhost/advertising";

        public static AdvertisingPostRequester Create()
        {
            return new AdvertisingPostRequester();
        }

        public AdvertisingPostRequester AddParameter(string name, string value)
        {
            _parameters[name] = value;
            return this;
        }

        public IEnumerable<string> GetSplittedResult()
        {
            using (var client = new WebClient())
            {
                var answer = Encoding.UTF8.GetString(client.UploadValues(Url, "POST", _parameters));
                return answer.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
