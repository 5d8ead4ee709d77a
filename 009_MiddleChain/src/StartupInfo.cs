using System.Runtime.Serialization;
using System.ServiceModel;

namespace MiddleChain
{
    /// <summary>
    /// Renaming url or cookie changes the serialized member names.
    /// </summary>
    [DataContract]
    public class StartupInfo
    {
        [DataMember]
        public string url { get; set; }
        [DataMember]
        public string cookie { get; set; }
    }
}
