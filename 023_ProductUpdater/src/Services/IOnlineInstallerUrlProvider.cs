using System;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    public interface IOnlineInstallerUrlProvider
    {
        Uri GetOnlineInstallerUrl(IDravotoApplication application);
    }
}
