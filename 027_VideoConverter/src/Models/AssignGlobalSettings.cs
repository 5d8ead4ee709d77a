/*
 * Reads and replaces the process-wide settings held by GlobalSettings.GlobalSettings. A login is
 * written into the current settings and the settings are then re-initialized with them, while the
 * defaults path initializes from a fresh GlobalInfo.
 */
using System;
using GlobalSettings;
using AlvaLin;
using NLog;

namespace VideoConverter.Models
{
    public static class AssignGlobalSettings
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

	    public static GlobalSettings.GlobalInfo Info
	    {
		    get
		    {
			    return GlobalSettings.GlobalSettings.GlobalInfo();
		    }
	    }

		public static void SetGlobalSettings(GlobalSettings.LoginInfo loginInfo, SiteID siteID)
		{
			_logger.Debug("ChangeGlobalSettings", "AssignGlobalSettings");
			// The SiteID value is cast to uint and used as the slot index in Logins.
			Info.Logins[(uint)siteID] = loginInfo;
			GlobalSettings.GlobalSettings.Init(Info);
		}

		public static void SetDefaultGlobalSettings()
		{
			GlobalSettings.GlobalSettings.Init(new GlobalInfo());
		}


		private static bool IsLoginInfoCorrect(this GlobalSettings.LoginInfo info)
		{
			if (info == null)
				return false;

			return !String.IsNullOrWhiteSpace(info.m_login);
		}
    }
}
