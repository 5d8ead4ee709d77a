/*
 * Loads the gift experiment variant from a string value named after the experiment, under a
 * current-user registry path ending in Content, and falls back to Without_Gift.
 */
using ElnoRia;
using Microsoft.Win32;

namespace ProductUpdater.Model.Experiments
{
    public class VideoConverterExperiments
    {
        private readonly string _experimentRegistryPath;
        private const AppType _appType = AppType.DravotoVideoConverter;
        
        public IExperiment<GiftExperimentVariants> GiftExperiment { get; set; }

        public VideoConverterExperiments()
        {
            var path = @"Software\Dravoto\" + _appType.GetString();
            _experimentRegistryPath = path + @"\Content";
            ReadExperiments();
        }

        private void ReadExperiments()
        {
            GiftExperiment = new GiftExperiment<GiftExperimentVariants>(GiftExperimentVariants.Without_Gift);
            using (RegistryKey localKey = Registry.CurrentUser.OpenSubKey(_experimentRegistryPath))
            {
                string variantName = localKey?.GetValue(GiftExperiment.Name) as string;
                GiftExperimentVariants variant = GiftExperiment.Variant;
                // TryParse is case-sensitive here and also accepts numbers, so 'With_Gift' selects
                // With_Gift and '2' selects With_Nextday_Gift; a missing key, a missing value or
                // 'with_gift' keeps the default.
                if (System.Enum.TryParse(variantName, out variant)) GiftExperiment.Variant = variant;
            }
        }
    }
}
