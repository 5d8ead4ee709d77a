using System.Runtime.Serialization;
using System.ServiceModel;

namespace MiddleChain
{
    /// <summary>
    /// Only properties marked DataMember are serialized, so a new property needs that attribute to
    /// reach the service.
    /// </summary>
    [DataContract]
    public class UrlInfo
    {
        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string cookie { get; set; }

        [DataMember]
        public string buttonType { get; set; }

        [DataMember]
        public string urlFilePath { get; set; }
    }

    [ServiceContract]
    public interface IUrlSender
    {
        /// <summary>
        /// Not marked one-way, so callers still wait for the reply or fault despite the void
        /// return.
        /// </summary>
        [OperationContract]
        void Send(UrlInfo info);
    }
}
