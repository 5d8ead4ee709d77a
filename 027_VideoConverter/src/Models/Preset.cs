/*
 * Plain value struct carrying one output preset's settings. The preset view models read it to
 * build summary text, using Width and Height when both are positive and otherwise MaxWidth and
 * MaxHeight.
 */
namespace VideoConverter.Models
{
  public struct Preset
  {
    public string VideoCodecSTR;
    public int Width;
    public int Height;
    public int MaxHeight;
    public int MaxWidth;
    public int VideoBitrate;
    public int MaxVideoBitrate;
    public string AudioCodecSTR;
    public int AudioBitrate;
    public int MaxAudioBitrate;
    public int Channels;
    public string Name;
    public int AspectX;
    public int AspectY;
    public string Format;
    public int TimeNum;
    public int MaxTimeNum;
    public int TimeDen;
    public int MaxTimeDen;
    public int SampleRate;
    public int IsFullSize;
    public int IsPAL;
    public int IsAspect43;
    /// <summary>
    /// Display text that the preset view models show as-is or join with a comma.
    /// </summary>
    public string VideoProps;
    public string AudioProps;
    public string Comment;
  }
}
