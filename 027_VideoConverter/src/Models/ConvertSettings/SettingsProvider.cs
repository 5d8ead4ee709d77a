using System.Collections.Generic;
using ConverterCommon.Models.ConvertSettings;

namespace VideoConverter.Models.ConvertSettings
{
    /// <summary>
    /// The settings of each output by its format name (the program's settings list).
    /// </summary>
    public class SettingsProvider
    {
        private readonly Dictionary<string, SettingsBase> _settingsList;

        public SettingsProvider(Dictionary<string, SettingsBase> settingsList)
        {
            _settingsList = settingsList;
        }

        public SettingsBase GetSettings(string format)
        {
            return _settingsList[format];
        }
    }
}
