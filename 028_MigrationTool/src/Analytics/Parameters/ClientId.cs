/*
 * Client id parameter, sent under key "cid" with no validation.
 */
namespace MigrationTool.Analytics.Parameters
{
    public class ClientId : AParameter<string>
    {
        public ClientId(string value)
            : base("cid", value)
        {
        }
    }
}
