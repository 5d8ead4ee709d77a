using System;
using System.Text;
using Newtonsoft.Json;

namespace Common.Tools
{
    /// <summary>
    /// Writes an object as JSON in UTF-8, encoded in base64, for a query parameter.
    /// </summary>
    public static class ObjectToBase64EncodedJsonSerializator
    {
        public static string Serialize(object data)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));
        }
    }
}
