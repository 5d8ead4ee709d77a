using System;
using System.Globalization;
using Common.Tools;

namespace Common
{
    /// <summary>
    /// Settings of the running application: the user's id from the registry, the session, culture
    /// and the application's names and version. The last one created is Instance.
    /// </summary>
    public class ApplicationSettings
    {
        private const string UpdateAlreadyShownTimesString = "UpdateAlreadyShownTimes";
        private const string IsSurveyAlreadyShownString = "IsSurveyAlreadyShown";
        private const string IsStatisticsInstalledString = "IsStatisticsInstalled";
        private readonly IRegedit _regedit;

        public ApplicationSettings(IRegedit regedit)
        {
            _regedit = regedit;
            InitGuid(regedit);
            Instance = this;
        }

        public static ApplicationSettings Instance { get; private set; }

        public Guid UserID { get; set; } = Guid.Empty;

        public Guid SessionId { get; } = Guid.NewGuid();

        public string Culture { get; set; } = CultureInfo.CurrentUICulture.Name;

        public string CurrentApplication { get; set; }

        public string CurrentApplicationShortName { get; set; }

        public string Version { get; set; }

        public string TargetedVersion { get; set; }

        public string ChangelogURL { get; set; }

        public bool IsStatisticsInstalled
        {
            get => _regedit.GetValue(IsStatisticsInstalledString, false);
            set => _regedit.SetValue(IsStatisticsInstalledString, value);
        }

        public int SegmentsCount { get; set; } = 1;

        public int UpdateAlreadyShownTimes
        {
            get => _regedit.GetValue(UpdateAlreadyShownTimesString, 0);
            set => _regedit.SetValue(UpdateAlreadyShownTimesString, value);
        }

        public bool IsSurveyAlreadyShown
        {
            get => _regedit.GetValue(IsSurveyAlreadyShownString, false);
            set => _regedit.SetValue(IsSurveyAlreadyShownString, value);
        }

        private void InitGuid(IRegedit regedit)
        {
            var strGuid = regedit.GetValue("GUID", string.Empty);
            Guid guid;
            if (!string.IsNullOrEmpty(strGuid) && Guid.TryParse(strGuid, out guid))
            {
                UserID = guid;
            }
        }
    }
}
