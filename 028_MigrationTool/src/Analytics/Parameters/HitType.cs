/*
 * Hit type parameter, written under key "t" without validation.
 */
namespace MigrationTool.Analytics.Parameters
{
    public class HitType : AParameter<string>
    {
        public HitType(string hitType) : base("t", hitType)
        {
        }
    }
}
