/*
 * Builds a preset's two summary lines. The top joins the video and audio text with a comma. The
 * bottom gives Width x Height when both exceed zero; a 0x480 preset instead shows MaxWidth x
 * MaxHeight as an upper bound.
 */
using VideoConverter.Models;

namespace VideoConverter.ViewModels
{
  public class AVIMP4WMVPresetViewModel : PresetViewModel
  {
    public AVIMP4WMVPresetViewModel(Preset preset) : base(preset)
    {
      TopProps = Preset.VideoProps + ", " + Preset.AudioProps;
      if (Preset.Width > 0 && Preset.Height > 0)     
        BottomProps = MiroVia.PresetSize + " " + Preset.Width + "x" + Preset.Height;
      else
        BottomProps = MiroVia.PresetSizeUpTo + " " + Preset.MaxWidth + "x" + Preset.MaxHeight;
    }
  }
}
