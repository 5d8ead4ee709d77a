using System;
using NLog;
using Common.Tools;

namespace VideoConverter.Services
{
	public class InternetExplorerVersionPatcher
	{
		private const int InternetExplorer11VersionCode = 11000;

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IRegedit _internetExplorerRegedit;

		public InternetExplorerVersionPatcher(IRegedit internetExplorerRegedit)
		{
			_internetExplorerRegedit = internetExplorerRegedit;
		}

		/// <summary>
		/// Writes the engine version value for the given executable only when none exists, so a
		/// value already present is never overwritten.
		/// </summary>
		public void PatchVersionFor(string applicationExeName)
		{
			try
			{
				using (IRegistrySession session = _internetExplorerRegedit.OpenSession())
				{
					if (!session.KeyExists(applicationExeName))
					{
						session.SetValue(applicationExeName, InternetExplorer11VersionCode);
					}
				}
			}

			catch (UnauthorizedAccessException e)
			{
				Logger.LogException(LogLevel.Error, "Сould not patch Internet Explorer version in registry", e);
			}
		}
	}
}
