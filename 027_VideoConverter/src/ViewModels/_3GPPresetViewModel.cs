/*
 * Summarises a 3GP preset: the top line is the video text, and the bottom line names the audio
 * codec, then Stereo or Mono.
 */
using VideoConverter.Models;

namespace VideoConverter.ViewModels
{
  public class _3GPPresetViewModel : PresetViewModel
  {
    public _3GPPresetViewModel(Preset preset) : base(preset)
    {
      TopProps = Preset.VideoProps;
      // Any other codec adds no prefix. Only exactly 2 channels counts as stereo, so 1 or 6 both
      // read Mono.
      if (Preset.AudioCodecSTR == "libopencore_amrnb")
          BottomProps = "AMR, ";
      else
        if (Preset.AudioCodecSTR == "libfaac")
          BottomProps = "AAC, ";
        else
          BottomProps = "";
      if (Preset.Channels == 2)
        BottomProps += MiroVia.Stereo;
      else
        BottomProps += MiroVia.Mono;
    }
  }
}
