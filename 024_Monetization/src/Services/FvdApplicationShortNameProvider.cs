/*
 * Supplies the fixed application short name "fvd".
 */
namespace Monetization.Services
{
    public class FvdApplicationShortNameProvider : IApplicationShortNameProvider
    {
        public string GetApplicationShortName()
        {
            return "fvd";
        }
    }
}
