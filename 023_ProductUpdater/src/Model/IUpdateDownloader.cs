using System;

namespace ProductUpdater.Model
{
	public interface IUpdateDownloader
	{
		void Download(Uri onlineInstallerUrl, string updateType, string applicationName);
	}
}
