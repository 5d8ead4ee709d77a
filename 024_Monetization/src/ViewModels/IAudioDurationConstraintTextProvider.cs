/*
 * Settable texts for the audio duration constraint message, whose body is split into three parts
 * with the second named as bold.
 */
namespace Monetization.ViewModels
{
    public interface IAudioDurationConstraintTextProvider
    {
        string AudioDurationConstraintHeader { get; set; }
        string AudioDurationConstraintBodyText_1 { get; set; }
        string AudioDurationConstraintBodyText_2_bold { get; set; }
        string AudioDurationConstraintBodyText_3 { get; set; }
        string AudioDurationConstraintBodyButton { get; set; }
    }
}
