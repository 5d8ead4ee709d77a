using System.Data.SqlClient;

namespace Toggling
{
    /// <summary>
    /// Toggles on the packs migration code
    /// </summary>
    public class PacksMigrationFeature : CommandLineBasedIncompleteFeature
    {
        /// <summary>
        /// The base receives this literal name, which renaming the class leaves unchanged.
        /// </summary>
        public PacksMigrationFeature() : base("PacksMigrationFeature") { }
    }
}
