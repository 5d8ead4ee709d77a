/*
 * Supplies the fixed application short name "fvc".
 */
namespace Monetization.Services
{
    public class FvcApplicationShortNameProvider : IApplicationShortNameProvider
    {
        public string GetApplicationShortName()
        {
            return "fvc";
        }
    }
}
