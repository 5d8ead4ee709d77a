using System;
using System.Collections.Generic;

namespace RalreRia
{
    /// <summary>
    /// Contract for the audio settings of a profile: the selected values as properties and the
    /// allowed choices as lists.
    /// </summary>
    public interface IAudioProfile
    {
        /// <summary>
        /// Get the string value for the current selected group
        /// </summary>
        string Group { get; set; }
        /// <summary>
        /// Get the string value for the current selected format
        /// </summary>
        string Format { get; set; }
        /// <summary>
        /// Get the string value for the current GUID for the codec according the GroupName and FormatName
        /// </summary>
        string CodecsGUID { get; set; }
        /// <summary>
        /// Get the string value for the current name for the codec according the GroupName and FormatName
        /// </summary>
        string CodecsName { get; set; }
        /// <summary>
        /// Get the byte.value for the number of the current channels
        /// </summary>
        byte Channels { get; set; }
        /// <summary>
        /// Get the int.value for the number of the sampling rate per second
        /// </summary>
        int SamplePerSec { get; set; }
        /// <summary>
        /// Get the int value for the bitrate per second
        /// </summary>
        int BytesPerSec { get; set; }
        /// <summary>
        /// Get the byte value for the bits per sample
        /// </summary>
        byte BitsPerSample { get; set; }
        /// <summary>
        /// Get the byte.value if the configuration its CBR or VBR
        /// </summary>
        byte CbrVbr { get; set; }
        /// <summary>
        /// Get the byte value for the number of the Passes for encoding audio
        /// </summary>
        byte Pass { get; set; }
        /// <summary>
        /// Get the byte value if de non Audio recording of the device its disabled or not.
        /// </summary>
        byte GUIView { get; set; }

        /// <summary>
        /// Get all the groups of the audio listed in WMF SDK
        /// </summary>
        List<string> GetGroups();
        /// <summary>
        /// Get all the audio formats of the audio listed in WMF SDK
        /// </summary>
        List<string> GetFormats();
        /// <summary>
        /// Get all the audio codec name (string and format).
        /// </summary>
        List<string> GetCodecsGUID();
        /// <summary>
        /// Get all the audio codec names (string and format).
        /// </summary>
        List<string> GetCodecsName();
        /// <summary>
        /// Get all the audio channels configurations
        /// </summary>
        List<byte> GetChannels();
        /// <summary>
        /// Get all the audio sampling rates configurations
        /// </summary>
        List<Int32> GetSamplePerSec();
        /// <summary>
        /// Get all the audio bitrates configurations
        /// </summary>
        List<Int32> GetBytesPerSec();
        /// <summary>
        /// Get all hte audio bits per sample configurations
        /// </summary>
        List<byte> GetBitsPerSample();
        /// <summary>
        /// Get all the audio configurations if its CBR or VBR
        /// </summary>
        List<byte> GetCbrVbr();
        /// <summary>
        /// Get all the audio configurations for audio passes
        /// </summary>
        List<byte> GetPass();
        /// <summary>
        /// This set the default properties for an audio profile
        /// </summary>
        bool SetDefaultProperties();
        /// <summary>
        /// This set all the filters for the WMF SDK Audio list to have a proper list of audios in an CBR only option.
        /// </summary>
        bool SetFilter();
        /// <summary>
        /// This is a method to let know if the audio its lossess or not.
        /// </summary>
        bool isLossless(string CodecGUID);
        /// <summary>
        /// this is a method to let know if the audio recording has a "encoding bps avarega per sec" not null it means that its a VBR or non CBR audio type.
        /// </summary>
        bool isAnyBitrate(string CodecGUID);
    }
}
