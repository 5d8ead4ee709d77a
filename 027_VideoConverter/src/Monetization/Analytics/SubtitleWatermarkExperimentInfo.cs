/*
 * Derives the watermark experiment's reported name and case from the variant held by a
 * VersionExperiment, so one variant can be reported under different experiment generations. Both
 * properties switch on the same variant and must stay paired. CornerTwo depends on
 * NotOrganicConfigToggle, CenterThree depends on whether the experiment version is "3", and the
 * other known variants each map to one fixed pair. The toggle and the version are read on every
 * property access, not cached.
 */
using System;
using ConverterCommon.Tools.Experiment.SubtitleWatermark;
using Common.Experiments.Tools;
using Toggling;
using Toggling.Experiments;

namespace VideoConverter.Monetization.Analytics
{
    public class SubtitleWatermarkExperimentInfo: ExperimentInfo
    {
        private readonly VersionExperiment<SubtitleWatermarkVariants> _subtitleWatermarkExperiment;

        private const string ABCVideoLogo = "A/B/C_Test_Video_Logo";
        private const string ABVideoLogoV2 = "A/B_v2_Test_Video_logo";
        private const string ABVideoLogoV3 = "A/B_v3_Test_Video_logo";
        private const string WithoutLogoCase = "4_Without_Logo";
        private const string CornerLogoCase = "4_Corner_Logo";
        private const string CenterLogoCaseV2 = "6_v2_Center_Logo";
        private const string DiagonalLogoCaseV2 = "6_v2_Diagonal_Logo";
        private const string CornerLogoCaseV2 = "6_v2_Corner_Logo";
        private const string CenterLogoCaseV3 = "6_v3_Center_Logo";
        private const string BlinkCenterLogoCaseV3 = "6_v3_Blink_Center_Logo";

        public SubtitleWatermarkExperimentInfo(VersionExperiment<SubtitleWatermarkVariants> subtitleWatermarkExperiment)
        {
            _subtitleWatermarkExperiment = subtitleWatermarkExperiment;
        }

        protected override string ExperimentName
        {
            get
            {
                // Example: CornerTwo with the toggle off reports the A/B/C name and with it on the
                // v2 name. A variant outside the five listed gives an empty name.
                switch (_subtitleWatermarkExperiment.Variant)
                {
                    case SubtitleWatermarkVariants.NoWatermark:
                        return ABCVideoLogo;
                    case SubtitleWatermarkVariants.CornerTwo:
                        return !Configuration.IsEnabled<NotOrganicConfigToggle>() ? ABCVideoLogo : ABVideoLogoV2;
                    case SubtitleWatermarkVariants.CenterThree:
                        return IsThirdExperimentVersion() ? ABVideoLogoV3 : ABVideoLogoV2;
                    case SubtitleWatermarkVariants.DiagonalTwo:
                        return ABVideoLogoV2;
                    case SubtitleWatermarkVariants.BlinkCenterThree:
                        return ABVideoLogoV3;
                    default:
                        return string.Empty;
                }
            }
        }

        protected override string ExperimentCase
        {
            get
            {
                // These branches mirror ExperimentName so that name and case come from the same
                // generation. CornerTwo gives 4_Corner_Logo with the toggle off and
                // 6_v2_Corner_Logo with it on.
                switch (_subtitleWatermarkExperiment.Variant)
                {
                    case SubtitleWatermarkVariants.NoWatermark:
                        return WithoutLogoCase;
                    case SubtitleWatermarkVariants.CornerTwo:
                        return !Configuration.IsEnabled<NotOrganicConfigToggle>() ? CornerLogoCase : CornerLogoCaseV2;
                    case SubtitleWatermarkVariants.CenterThree:
                        return IsThirdExperimentVersion() ? CenterLogoCaseV3 : CenterLogoCaseV2;
                    case SubtitleWatermarkVariants.DiagonalTwo:
                        return DiagonalLogoCaseV2;
                    case SubtitleWatermarkVariants.BlinkCenterThree:
                        return BlinkCenterLogoCaseV3;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The version is matched against "3" ignoring case. Any other version, such as "2", sends
        /// CenterThree to the v2 name and case.
        /// </summary>
        private bool IsThirdExperimentVersion()
        {
            return _subtitleWatermarkExperiment.Version.Equals("3", StringComparison.OrdinalIgnoreCase);
        }
    }
}
