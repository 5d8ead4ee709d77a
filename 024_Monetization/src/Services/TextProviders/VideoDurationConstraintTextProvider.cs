/*
 * Supplies the video duration limit notice: a header, three body pieces (the second meant for bold
 * display) and a button caption. Unlike the audio counterpart, every property here rereads its
 * resource on each access and has no setter.
 */
namespace Monetization.Services.TextProviders
{
    public class VideoDurationConstraintTextProvider : IVideoDurationConstraintTextProvider
    {
        public string VideoDurationConstraintHeader => Resources.Monetization.FVDPremiumPackVideoDurationConstraintHeader;

        public string VideoDurationConstraintBodyText1 => Resources.Monetization.FVDPremiumPackVideoDurationConstraintBodyText_1;

        public string VideoDurationConstraintBodyText2Bold => Resources.Monetization.FVDPremiumPackVideoDurationConstraintBodyText_2_bold;

        public string VideoDurationConstraintBodyText3 => Resources.Monetization.FVDPremiumPackVideoDurationConstraintBodyText_3;

        public string VideoDurationConstraintBodyButton => Resources.Monetization.FVDPremiumPackVideoDurationConstraintBodyButton;
    }
}
