using System.Linq;
using Common.Tools;
using Common.Tools.Web;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    /// <summary>
    /// One update check: the installed applications are made afresh, so each check asks the update server again and
    /// downloads the installer of each application with a new version.
    /// </summary>
    public class UpdateCheck
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IHttpClient _httpClient;

        public UpdateCheck(IEnvironmentProvider environmentProvider, IHttpClient httpClient)
        {
            _environmentProvider = environmentProvider;
            _httpClient = httpClient;
        }

        public void Run()
        {
            var installedApplicationProvider = new InstalledApplicationProvider(_environmentProvider, _httpClient);
            foreach (var application in installedApplicationProvider.InstalledApplications.Where(a => !a.IsOverrideByOtherApplication))
            {
                if (application.IsNewVersionAvailable)
                    application.DownloadUpdate("update");
            }
        }
    }
}
