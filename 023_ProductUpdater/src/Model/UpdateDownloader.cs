using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace ProductUpdater.Model
{
	/// <summary>
	/// Downloads the online installer into the temporary folder and starts it with the update type
	/// as its argument.
	/// </summary>
	public class UpdateDownloader : IUpdateDownloader
	{
		public void Download(Uri onlineInstallerUrl, string updateType, string applicationName)
		{
			var installerPath = Path.Combine(Path.GetTempPath(), applicationName + "Setup.exe");
			using (var client = new WebClient())
			{
				client.DownloadFile(onlineInstallerUrl, installerPath);
			}
			Process.Start(installerPath, updateType);
		}
	}
}
