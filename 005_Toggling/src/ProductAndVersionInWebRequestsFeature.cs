using System.Data.SqlClient;

namespace Toggling
{
    /// <summary>
    /// toggles the web requests to include product and application version
    /// </summary>
    public class ProductAndVersionInWebRequestsFeature : CommandLineBasedIncompleteFeature
    { 
        /// <summary>
        /// This string goes to the base class as is, so keep it in step with the class name.
        /// </summary>
        public ProductAndVersionInWebRequestsFeature() : base("ProductAndVersionInWebRequestsFeature") { }
    }
}
