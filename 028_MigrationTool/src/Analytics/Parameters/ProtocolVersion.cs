/*
 * Protocol version parameter, fixed at 1 and written as "v=1".
 */
namespace MigrationTool.Analytics.Parameters
{
    public class ProtocolVersion : AParameter<int>
    {
        public ProtocolVersion() : base("v", 1)
        {
        }
    }
}
