/*
 * Builds an in-memory catalog of audio encoding profiles and answers filtered queries over it. The
 * constructor registers each built-in encoder in a set of parallel per-codec lists: file formats,
 * group names with their group IDs, codec id string, display name, and lossless and any-bitrate
 * flags. It then calls that codec's generator, which appends AudioFormatex records tagged with the
 * codec's index. Windows Media Format SDK audio codecs are then enumerated through IWMCodecInfo3
 * and registered the same way. A caller sets the public properties as filters, calls SetFilter,
 * and reads the distinct matching values back through the Get methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace RalreRia
{
    /// <summary>
    /// The catalog is built entirely inside the constructor and no public member changes it
    /// afterwards; only the filter properties and the result lists change from one query to the
    /// next.
    /// </summary>
    public class AudioProfile : IAudioProfile
    {
        /// <summary>
        /// HRESULT values that are compared against, or returned from, the Windows Media codec
        /// calls; any negative int counts as failure, which is why the code tests hr &lt; 0 and hr
        /// &gt;= 0.
        /// </summary>
        const int E_INVALIDARG = unchecked((int)0x80070057);
        const int NS_E_UNSUPPORTED_PROPERTY = unchecked((int)0xC00D0BCD);
        const int S_OK = 0x00000000;
        /// <summary>
        /// Setting names passed to SetCodecEnumerationSetting: the first switches VBR enumeration
        /// on or off, and the second sets the number of VBR passes.
        /// </summary>
        const string g_wszVBREnabled = "_VBRENABLED";
        const string g_wszNumPasses = "_PASSESUSED";

        /// <summary>
        /// Group filter for SetFilter: it is looked up by name in each codec's group list to pick
        /// which GroupID records are kept, and an empty value keeps only GroupID 0 records.
        /// </summary>
        public string Group
        {
            get { return propGroup; }
            set { propGroup = value; }
        }
        /// <summary>
        /// Format filter: the name must appear in the codec's file-format list, and SetFilter also
        /// narrows sample rates for formats containing "mp4" or "swf".
        /// </summary>
        public string Format
        {
            get { return propFormat; }
            set { propFormat = value; }
        }
        /// <summary>
        /// Matched exactly against the codec id strings in supportCodecsGUID, such as "libfaac" or
        /// a name produced by CodecGUID2string.
        /// </summary>
        public string CodecsGUID
        {
            get { return propCodecsGUID; }
            set { propCodecsGUID = value; }
        }
        public string CodecsName
        {
            get { return propCodecsName; }
            set { propCodecsName = value; }
        }
        /// <summary>
        /// This and the other numeric filters use 0 to mean any value.
        /// </summary>
        public byte Channels
        {
            get { return propChannels; }
            set { propChannels = value; }
        }
        public int SamplePerSec
        {
            get { return propSamplePerSec; }
            set { propSamplePerSec = value; }
        }
        /// <summary>
        /// Compared with record values that the generators compute on a bits-per-second scale, for
        /// example PCM bits × channels × rate or WMA average bytes × 8, or with the fixed value
        /// 10000100.
        /// </summary>
        public int BytesPerSec
        {
            get { return propBytesPerSec; }
            set { propBytesPerSec = value; }
        }
        public byte BitsPerSample
        {
            get { return propBitsPerSample; }
            set { propBitsPerSample = value; }
        }
        /// <summary>
        /// Records carry 1 for constant-rate entries and 2 for FLAC entries and VBR Windows Media
        /// entries.
        /// </summary>
        public byte CbrVbr
        {
            get { return propCbrVbr; }
            set { propCbrVbr = value; }
        }
        public byte Pass
        {
            get { return propPass; }
            set { propPass = value; }
        }
        /// <summary>
        /// Matched against each record's GUIView tag; 0 accepts any tag, except for codecs flagged
        /// any-bitrate, where it then requires GUIView 0.
        /// </summary>
        public byte GUIView
        {
            get { return propGUIView; }
            set { propGUIView = value; }
        }

        /// <summary>
        /// Backing fields for the filters; SetDefaultProperties resets them all to empty or zero.
        /// </summary>
        string propGroup = "";
        string propFormat = "";
        string propCodecsGUID = "";
        string propCodecsName = "";
        byte propChannels;
        int propSamplePerSec;
        int propBytesPerSec;
        byte propBitsPerSample;
        byte propCbrVbr;
        byte propPass;
        byte propGUIView;

        /// <summary>
        /// Both refer to the single profile-manager COM object created in GenerateWMAProfiles, and
        /// CodecInfo3 is that object cast to IWMCodecInfo3. The later codec queries go through
        /// CodecInfo3, so they depend on GenerateWMAProfiles having run first.
        /// </summary>
        IWMProfileManager ProfileManager;
        IWMCodecInfo3 CodecInfo3;

        /// <summary>
        /// Results of the last SetFilter call, one list of distinct values per property. The Get
        /// methods hand out these same list objects, so a list a caller holds is cleared and
        /// refilled by the next SetFilter.
        /// </summary>
        List<string> outlistGroups = new List<string>();
        List<string> outlistFormats = new List<string>();
        List<string> outlistCodecsGUID = new List<string>();
        List<string> outlistCodecsName = new List<string>();
        List<byte> outlistChannels = new List<byte>();
        List<int> outlistSamplePerSec = new List<int>();
        List<int> outlistBytesPerSec = new List<int>();
        List<byte> outlistBitsPerSample = new List<byte>();
        List<byte> outlistCbrVbr = new List<byte>();
        List<byte> outlistPass = new List<byte>();

        /// <summary>
        /// One catalog record. CodecID indexes the per-codec lists, and GroupID selects which of
        /// that codec's group names the record belongs to. Because this is a struct, adding it to
        /// FullProfiles stores a copy, which lets each generator fill one local value and keep
        /// changing it between Add calls.
        /// </summary>
        struct AudioFormatex
        {
            public byte GroupID;
            public byte CodecID;
            public byte Channels;
            public int SamplePerSec;
            public int BytesPerSec;
            public byte BitsPerSample;
            public byte CbrVbr;
            public byte Pass;
            public byte GUIView;
        }

        /// <summary>
        /// Generators index this array by position, so indexes 0 to 3 mean 1, 2, 6 and 8 channels;
        /// their ModeMultiplier switches map those indexes to 1, 2, 4 and 5.
        /// </summary>
        byte[] supportChannels = { 1, 2, 6, 8 };

        /// <summary>
        /// Bit depths iterated by GeneratePCMProfiles; the other built-in generators fix the depth
        /// at 16.
        /// </summary>
        byte[] supportBitsPerSample = { 8, 16, 24, 32 };

        /// <summary>
        /// Parallel lists indexed by codec index: entry i of each list describes the codec whose
        /// records carry CodecID i. They must grow together and in the same order, because
        /// SetFilter, isLossless and isAnyBitrate index them all with one shared value.
        /// supportCodecGroupsID[i][k] is the GroupID that the group name supportCodecGroups[i][k]
        /// selects.
        /// </summary>
        List<List<string>> supportCodecGroups = new List<List<string>>();
        List<List<byte>> supportCodecGroupsID = new List<List<byte>>();
        List<List<string>> supportFileFormats = new List<List<string>>();
        List<string> supportCodecsGUID = new List<string>();
        List<string> supportCodecsName = new List<string>();
        List<byte> supportCodecsLossless = new List<byte>();
        List<byte> supportCodecsAnyBitrate = new List<byte>();

        /// <summary>
        /// Every generated profile of every codec, in registration order; SetFilter scans the
        /// records in this order.
        /// </summary>
        List<AudioFormatex> FullProfiles = new List<AudioFormatex>();

        /// <summary>
        /// Registers eight built-in codecs in a fixed order, then the Windows Media ones. For each
        /// codec a new file-format list is appended while supportCodecsGUID still has the old
        /// count, so supportFileFormats[supportCodecsGUID.Count] addresses the list just added. The
        /// codec id string is added next, so Count - 1 is the codec's index and becomes the CodecID
        /// passed to its generator. Reordering these steps would tag formats or records with a
        /// neighbouring codec.
        /// </summary>
        public AudioProfile()
        {
            List<string> l0;

            // MP3 takes index 0, and SetFilter's special mp4 rule relies on CodecID 0 being this
            // codec.
            l0 = new List<string>();
            supportFileFormats.Add(l0);
            l0.Add("mp3");
            l0.Add("avi");
            l0.Add("mp4");
            l0.Add("mpg");
            l0.Add("mkv");
            l0.Add("swf");
            l0.Add("flv");

            List<string> l1 = new List<string>();
            List<byte> l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("MP3"); l1ID.Add(0);
            l1.Add("AVI"); l1ID.Add(0);
            l1.Add("MP4"); l1ID.Add(0);
            l1.Add("MPEG"); l1ID.Add(0);
            l1.Add("MKV"); l1ID.Add(0);
            l1.Add("SWF"); l1ID.Add(0);
            l1.Add("ANDROID"); l1ID.Add(0);
            l1.Add("YOUTUBE"); l1ID.Add(0);
            // Only the FLV group maps to GroupID 1, and GenerateMP3Profiles produces GroupID 1
            // records only for 44100, 22050 and 11025 Hz.
            l1.Add("FLV"); l1ID.Add(1);

            supportCodecsGUID.Add("libmp3lame");
            supportCodecsName.Add("MP3");
            supportCodecsLossless.Add(0);
            supportCodecsAnyBitrate.Add(0);

            GenerateMP3Profiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("mp4");
            supportFileFormats[supportCodecsGUID.Count].Add("mkv");
            supportFileFormats[supportCodecsGUID.Count].Add("3gp");
            supportFileFormats[supportCodecsGUID.Count].Add("psp");
            supportFileFormats[supportCodecsGUID.Count].Add("ipod");
            supportFileFormats[supportCodecsGUID.Count].Add("m4a");
            supportFileFormats[supportCodecsGUID.Count].Add("aac");
            supportFileFormats[supportCodecsGUID.Count].Add("flv");
            supportFileFormats[supportCodecsGUID.Count].Add("avi");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("MP4"); l1ID.Add(0);
            l1.Add("MKV"); l1ID.Add(0);
            l1.Add("3GP"); l1ID.Add(0);
            // The device-style groups map to GroupID 1, which is the second AAC pass with
            // per-channel bitrates; the container groups map to 0.
            l1.Add("APPLE"); l1ID.Add(1);
            l1.Add("ANDROID"); l1ID.Add(1);
            l1.Add("SONY"); l1ID.Add(1);
            l1.Add("XBOX"); l1ID.Add(1);
            l1.Add("FLV"); l1ID.Add(0);
            l1.Add("AAC"); l1ID.Add(1);
            l1.Add("M4A"); l1ID.Add(1);

            supportCodecsGUID.Add("libfaac");
            supportCodecsName.Add("AAC");
            supportCodecsLossless.Add(0);
            // AAC is the only built-in codec flagged any-bitrate, which changes how SetFilter
            // treats a GUIView filter of 0.
            supportCodecsAnyBitrate.Add(1);

            GenerateAACProfiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("avi");
            supportFileFormats[supportCodecsGUID.Count].Add("mp4");
            supportFileFormats[supportCodecsGUID.Count].Add("mkv");
            supportFileFormats[supportCodecsGUID.Count].Add("mts");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("AVI"); l1ID.Add(1);
            l1.Add("MP4"); l1ID.Add(0);
            l1.Add("MKV"); l1ID.Add(0);
            // BD maps to GroupID 2, which GenerateAC3Profiles gives only to 48000 Hz records; AVI
            // maps to GroupID 1.
            l1.Add("BD"); l1ID.Add(2);

            supportCodecsGUID.Add("ac3_fixed");
            supportCodecsName.Add("AC3");
            supportCodecsLossless.Add(0);
            supportCodecsAnyBitrate.Add(0);

            GenerateAC3Profiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("avi");
            supportFileFormats[supportCodecsGUID.Count].Add("wav");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("AVI"); l1ID.Add(0);
            l1.Add("WAV"); l1ID.Add(0);

            supportCodecsGUID.Add("PCM_UxxLE");
            supportCodecsName.Add("PCM");
            // PCM and FLAC are the built-in codecs that isLossless reports as lossless.
            supportCodecsLossless.Add(1);
            supportCodecsAnyBitrate.Add(0);

            GeneratePCMProfiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("mpg");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("MPEG"); l1ID.Add(0);

            supportCodecsGUID.Add("mp2");
            supportCodecsName.Add("MP2");
            supportCodecsLossless.Add(0);
            supportCodecsAnyBitrate.Add(0);

            GenerateMP2Profiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("3gp");
            supportFileFormats[supportCodecsGUID.Count].Add("amr");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("3GP"); l1ID.Add(0);
            l1.Add("AMR"); l1ID.Add(0);

            supportCodecsGUID.Add("libopencore_amrnb");
            supportCodecsName.Add("AMR");
            supportCodecsLossless.Add(0);
            supportCodecsAnyBitrate.Add(0);

            GenerateAMRProfiles((byte)(supportCodecsGUID.Count - 1));

            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("ogg");
            supportFileFormats[supportCodecsGUID.Count].Add("webm");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("OGG"); l1ID.Add(0);
            l1.Add("WEBM"); l1ID.Add(0);

            supportCodecsGUID.Add("libvorbis");
            supportCodecsName.Add("Vorbis");
            supportCodecsLossless.Add(0);
            supportCodecsAnyBitrate.Add(0);

            GenerateVorbisProfiles((byte)(supportCodecsGUID.Count - 1));


            l0 = new List<string>();
            supportFileFormats.Add(l0);
            supportFileFormats[supportCodecsGUID.Count].Add("mkv");
            supportFileFormats[supportCodecsGUID.Count].Add("ogg");
            supportFileFormats[supportCodecsGUID.Count].Add("flac");

            l1 = new List<string>();
            l1ID = new List<byte>();
            supportCodecGroups.Add(l1);
            supportCodecGroupsID.Add(l1ID);
            l1.Add("MKV"); l1ID.Add(0);
            l1.Add("OGG"); l1ID.Add(0);
            l1.Add("FLAC"); l1ID.Add(0);

            supportCodecsGUID.Add("flac");
            supportCodecsName.Add("FLAC");
            supportCodecsLossless.Add(1);
            supportCodecsAnyBitrate.Add(0);

            GenerateFLACProfiles((byte)(supportCodecsGUID.Count - 1));

            // Runs last, so the Windows Media codecs take indexes after the eight built-ins. It
            // also creates the COM object that SetCodecVBRSettings and the format queries use.
            GenerateWMAProfiles();
        }

        /// <summary>
        /// Adds Vorbis records for all four channel counts and nine sample rates. For each pair it
        /// keeps, as GUIView 1, the listed bitrates between 1.5× and 6× of multiplier × rate, then
        /// always adds the 6× bound itself as GUIView 0. Example for mono at 44100: the bounds are
        /// 66150 and 264600, so 96000, 128000, 160000 and 240000 are kept and 264600 is added.
        /// </summary>
        void GenerateVorbisProfiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSec = new List<int> { 8000, 16000, 32000, 48000, 64000, 96000, 128000, 160000, 240000, 320000, 448000, 576000, 768000, 960000, 1152000 };
            List<int> ExSamplesPerSec = new List<int> { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

            af.GroupID = 0;
            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;

            for (int s0 = 0; s0 < supportChannels.Length; s0++) // channels
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    // The switch is keyed on the channel index, not the channel count: 6 channels
                    // (index 2) give 4, and 8 channels (index 3) give 5.
                    int ModeMultiplier = s0 switch
                    {
                        3 => (5),       // 6 => 5.1
                        2 => (4),       // 5 => 4.1
                        _ => (s0 + 1),  // 1 = 1.1; 2 = 2.1; 4 = 4.1
                    };

                    int HighBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 6;
                    int LowBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 3 / 2;

                    for (int c0 = 0; c0 < ExBytesPerSec.Count(); c0++)
                    {
                        if (ExBytesPerSec[c0] >= LowBandMaxBitrate && ExBytesPerSec[c0] <= HighBandMaxBitrate)
                        {
                            // Drops listed bitrates for some low mono rates and for one stereo
                            // pair. Example for mono 8000: the bounds 12000 to 48000 admit 16000,
                            // 32000 and 48000, and the 8000 rule removes 48000. Stereo 48000 spans
                            // 144000 to 576000, and 576000 is removed here.
                            if (!(af.Channels == 1 && ((af.SamplePerSec == 22050 && ExBytesPerSec[c0] >= 96000) ||
                                                      (af.SamplePerSec == 24000 && ExBytesPerSec[c0] >  64000) ||
                                                      (af.SamplePerSec == 12000 && ExBytesPerSec[c0] >  48000) ||
                                                      (af.SamplePerSec == 11025 && ExBytesPerSec[c0] >  48000) ||
                                                      (af.SamplePerSec ==  8000 && ExBytesPerSec[c0] >  32000)
                                                      ))
                                && !(ExBytesPerSec[c0] == 576000 && af.SamplePerSec == 48000 && af.Channels == 2)
                                )
                            {
                                af.BytesPerSec = ExBytesPerSec[c0];
                                af.GUIView = 1;
                                FullProfiles.Add(af);
                            }

                        }
                    } // BytesPerSecExCount
                    // The upper bound is added even when no listed bitrate fell inside the range,
                    // so every channel and rate pair yields at least one record.
                    af.BytesPerSec = HighBandMaxBitrate;
                    af.GUIView = 0;
                    FullProfiles.Add(af);
                } // SamplesPerSec 
            }// Channels
        }

        /// <summary>
        /// Same scheme as Vorbis, for mono and stereo only, with a lower bound of 1× multiplier ×
        /// rate and no exclusions. Example for stereo 16000: the range is 32000 to 192000, so it
        /// keeps 32000, 48000, 64000, 96000, 128000 and 160000, plus the 192000 bound.
        /// </summary>
        void GenerateSpeexProfiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSec = new List<int> { 8000, 16000, 32000, 48000, 64000, 96000, 128000, 160000, 240000, 320000, 448000, 576000, 768000, 960000, 1152000 };
            List<int> ExSamplesPerSec = new List<int> { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

            af.GroupID = 0;
            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;

            for (int s0 = 0; s0 < 2; s0++) // channels 1 2
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    int ModeMultiplier = s0 switch
                    {
                        3 => (5),       // 6 => 5.1
                        2 => (4),       // 5 => 4.1
                        _ => (s0 + 1),  // 1 => 1.1; 2 => 2.1; 4 => 4.1
                    };

                    int HighBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 6;
                    int LowBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 1;

                    for (int c0 = 0; c0 < ExBytesPerSec.Count(); c0++)
                    {
                        if (ExBytesPerSec[c0] >= LowBandMaxBitrate && ExBytesPerSec[c0] <= HighBandMaxBitrate)
                        {
                            af.BytesPerSec = ExBytesPerSec[c0];
                            af.GUIView = 1;
                            FullProfiles.Add(af);
                        }
                    } // BytesPerSecExCount
                    af.BytesPerSec = HighBandMaxBitrate;
                    af.GUIView = 0;
                    FullProfiles.Add(af);
                } // SamplesPerSec 
            }// Channels
        }

        /// <summary>
        /// Adds MP3 records for mono and stereo at nine rates, all taken from the ExBytesPerSec6ch
        /// ladder. The shorter ExBytesPerSec list is used only to set GUIView: bitrates found in it
        /// get 0 and the rest get 1.
        /// </summary>
        void GenerateMP3Profiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSec = new List<int> { 24000, 40000, 56000, 80000, 112000, 144000, 224000 };
            List<int> ExBytesPerSec6ch = new List<int> { 8000, 16000, 24000, 32000, 40000, 48000, 56000, 64000, 80000, 96000,
                                                        112000, 128000, 144000, 160000, 192000, 224000, 256000, 320000 };
            List<int> ExSamplesPerSec = new List<int> { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;

            for (int s0 = 0; s0 < 2; s0++) // 1 2
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];

                    for (int c0 = 0; c0 < ExBytesPerSec6ch.Count(); c0++)
                    {
                        // Stereo skips the first ladder entry, 8000.
                        if (!((c0 == 0) && (s0 > 0)))
                        {
                            // s1 <= 5 covers rates up to 24000, which stop at 160000; s1 > 5
                            // covers 32000, 44100 and 48000, which drop bitrates under 32000 as
                            // well as 144000. Example: 48000 Hz stereo keeps 32000 through 320000
                            // except 144000.
                            if ((s1 <= 5) && (ExBytesPerSec6ch[c0] > 160000)) continue;
                            if ((s1 > 5) && ((ExBytesPerSec6ch[c0] < 32000) || (ExBytesPerSec6ch[c0] == 144000))) continue;
                            af.BytesPerSec = ExBytesPerSec6ch[c0];
                            af.GUIView = 1; 
                            if (ExBytesPerSec.Contains(ExBytesPerSec6ch[c0])) af.GUIView = 0;
                            af.GroupID = 0;
                            FullProfiles.Add(af);
                            // These three rates also get a second copy as GroupID 1, the FLV
                            // group.
                            if (af.SamplePerSec == 44100 || af.SamplePerSec == 22050 || af.SamplePerSec == 11025)
                            {
                                af.GroupID = 1;
                                FullProfiles.Add(af);
                            }
                        }
                    } // BytesPerSecExList.Count
                } // SamplesPerSec
            } // Channels
        }

        /// <summary>
        /// Adds AAC records in two passes using the Vorbis-style bounds, with a lower bound of 1×
        /// and an upper bound of 6× multiplier × rate. The first pass produces GroupID 0 records
        /// for 1, 2 and 6 channels over the whole list; the second produces GroupID 1 records for
        /// mono and stereo.
        /// </summary>
        void GenerateAACProfiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSec = new List<int> { 8000, 16000, 32000, 48000, 64000, 96000, 128000, 160000, 240000, 320000, 448000, 576000, 768000, 960000, 1152000 };
            List<int> ExSamplesPerSec = new List<int> { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

            af.GroupID = 0;
            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;

            for (int s0 = 0; s0 < 3; s0++) // channels
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    int ModeMultiplier = s0 switch
                    {
                        3 => (5),       // 6 => 5.1
                        2 => (4),       // 5 => 4.1
                        _ => (s0 + 1),  // 1 => 1.1; 2 => 2.1; 4 => 4.1
                    };

                    int HighBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 6;
                    int LowBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 1;

                    for (int c0 = 0; c0 < ExBytesPerSec.Count(); c0++)
                    {
                        if (ExBytesPerSec[c0] >= LowBandMaxBitrate && ExBytesPerSec[c0] <= HighBandMaxBitrate)
                        {
                            af.BytesPerSec = ExBytesPerSec[c0];
                            af.GUIView = 1;
                            FullProfiles.Add(af);
                        }
                    } // BytesPerSecExCount
                    // Because AAC is flagged any-bitrate, a GUIView filter of 0 keeps only these
                    // upper-bound records.
                    af.BytesPerSec = HighBandMaxBitrate;
                    af.GUIView = 0;
                    FullProfiles.Add(af);
                } // SamplesPerSec 
            }// Channels

            // GroupID 1 uses only the first eight ladder entries, 8000 to 160000, each scaled by
            // the channel count. Example for stereo 44100: the bounds are 88200 and 529200, the
            // doubled values 96000, 128000, 192000, 256000 and 320000 fall inside, and 529200 is
            // then added.
            af.GroupID = 1;
            for (int s0 = 0; s0 < 2; s0++) // channels
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    int ModeMultiplier = s0 switch
                    {
                        3 => (5),       // 6 => 5.1
                        2 => (4),       // 5 => 4.1
                        _ => (s0 + 1),  // 1 => 1.1; 2 => 2.1; 4 => 4.1
                    };
                    // multiply ExBytesPerSec by channels count
                    int HighBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 6;
                    int LowBandMaxBitrate = (ModeMultiplier * af.SamplePerSec);
                    for (int c0 = 0; c0 < 8; c0++)
                    {
                        if (ExBytesPerSec[c0] * af.Channels >= LowBandMaxBitrate && ExBytesPerSec[c0] * af.Channels <= HighBandMaxBitrate)
                        {
                            af.BytesPerSec = ExBytesPerSec[c0] * af.Channels;
                            af.GUIView = 1;
                            FullProfiles.Add(af);
                        }
                    }
                    af.BytesPerSec = HighBandMaxBitrate;
                    af.GUIView = 0;
                    FullProfiles.Add(af);
                } // SamplesPerSec 
            }// Channels
        }

        /// <summary>
        /// Adds AC3 records for 1, 2 and 6 channels. The outer loop shifts the base rates and the
        /// bitrates right by 2, then 1, then 0. This covers 8000/11025/12000, then
        /// 16000/22050/24000, then 32000/44100/48000, with the bitrate ladder divided by the same
        /// factor each time.
        /// </summary>
        void GenerateAC3Profiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSec = new List<int> { 32000, 40000, 48000, 56000, 64000, 80000, 96000, 112000, 128000, 160000, 192000, 224000, 256000, 320000, 384000, 448000, 512000, 576000, 640000 };
            List<int> ExSamplesPerSec = new List<int> { 32000, 44100, 48000 };

            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;

            for (int s0 = 2; s0 >= 0; s0--)
            {
                for (int s0x = 0; s0x < 3; s0x++) // 1 2 6
                {
                    af.Channels = supportChannels[s0x];

                    for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                    {
                        af.SamplePerSec = ExSamplesPerSec[s1] >> s0;

                        for (int c0 = 0; c0 < ExBytesPerSec.Count(); c0++)
                        {
                            af.BytesPerSec = ExBytesPerSec[c0] >> s0;

                            int ModeMultiplier = s0x switch
                            {
                                3 => (5),       // 6 => 5.1
                                2 => (4),       // 5 => 4.1
                                _ => (s0x + 1), // 1 => 1.1; 2 => 2.1; 4 => 4.1
                            };
                            int HighBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 6;
                            int LowBandMaxBitrate = (ModeMultiplier * af.SamplePerSec) * 1;
                            // Bitrate per channel-sample. Together with the range check this caps
                            // the bitrate at 2.6 × channels × rate. Example for stereo 48000: the
                            // range is 96000 to 576000, but the cap is 249600, so 96000 through
                            // 224000 are kept.
                            float BpS = af.BytesPerSec / (float)(af.Channels * af.SamplePerSec);

                            if ((af.BytesPerSec >= LowBandMaxBitrate ) && (af.BytesPerSec <= HighBandMaxBitrate) && (BpS <= 2.6))
                            {
                                af.GUIView = 1;
                                af.GroupID = 0;
                                FullProfiles.Add(af);
                                // 48000 Hz records are also duplicated as GroupID 2 (BD).
                                if (af.SamplePerSec == 48000)
                                {
                                    af.GroupID = 2;
                                    FullProfiles.Add(af);
                                }
                                // The GroupID 1 (AVI) copies are tested on the unshifted rate and
                                // bitrate. Base rates 44100 and 48000 at 384000 and above are
                                // skipped, as is base rate 32000 at 320000 and above.
                                if (!(ExSamplesPerSec[s1] >= 44100 && ExBytesPerSec[c0] >= 384000) &&
                                    !(ExSamplesPerSec[s1] == 32000 && ExBytesPerSec[c0] >= 320000)  )
                                {
                                    af.GroupID = 1;
                                    FullProfiles.Add(af);
                                }
                            }
                        } // BytesPerSecExList.Count 
                    } // SamplesPerSec
                } // Channels
            }
        }

        /// <summary>
        /// Adds one record for every combination of bit depth, channel count and rate: 4 × 4 × 9 =
        /// 144 records, all GUIView 1.
        /// </summary>
        void GeneratePCMProfiles(byte CodecID)
        {
            AudioFormatex af;
            List<int> ExSamplesPerSec = new List<int> { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000 };

            af.CodecID = CodecID;
            af.CbrVbr = 1;
            af.Pass = 1;
            af.GroupID = 0;

            for (int s4 = 0; s4 < supportBitsPerSample.Count(); s4++)
            {
                af.BitsPerSample = supportBitsPerSample[s4];
                for (int s0 = 0; s0 < supportChannels.Length; s0++) // 7.1 = 8 5.1 = 6 
                {
                    af.Channels = supportChannels[s0];
                    for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                    {

                        af.SamplePerSec = ExSamplesPerSec[s1];
                        af.GUIView = 1;
                        // The product is in bits per second; for example, 16 bits, 2 channels and
                        // 44100 Hz give 1411200.
                        af.BytesPerSec = af.BitsPerSample * af.Channels * af.SamplePerSec;
                        FullProfiles.Add(af);
                    }
                }
            }
        }

        /// <summary>
        /// Adds MP2 records for mono and stereo at six rates, one per ladder entry, giving 2 × 6 ×
        /// 14 = 168 records.
        /// </summary>
        void GenerateMP2Profiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSecCBR = new List<int> { 40000, 56000, 80000, 112000, 224000 };
            List<int> ExBytesPerSecVBR = new List<int> { 32000, 40000, 48000, 56000, 64000, 80000, 96000, 112000, 128000, 160000, 192000, 224000, 256000, 320000 };
            List<int> ExSamplesPerSec = new List<int> { 16000, 22050, 24000, 32000, 44100, 48000 };

            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;
            af.GroupID = 0;

            for (int s0 = 0; s0 < 2; s0++) // 1 2
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    for (int c0 = 0; c0 < ExBytesPerSecVBR.Count(); c0++)
                    {
                        // Rates at index above 2 (32000, 44100 and 48000) use the ladder as it is;
                        // 16000, 22050 and 24000 use it halved.
                        if (s1 > 2)
                            af.BytesPerSec = ExBytesPerSecVBR[c0];
                        else
                            af.BytesPerSec = ExBytesPerSecVBR[c0] >> 1;

                        af.GUIView = 1;
                        // GUIView is 0 when the final value is in the CBR list, so halving can
                        // change the tag: at 16000 Hz the ladder value 80000 becomes 40000 and is
                        // tagged 0.
                        if (ExBytesPerSecCBR.Contains(af.BytesPerSec))
                            af.GUIView = 0;
                        FullProfiles.Add(af);
                    } // BytesPerSecExList.Count
                } // SamplesPerSec

            } // Channels
        }

        /// <summary>
        /// Adds eight mono 8000 Hz records, one per listed bitrate; 5150 and 7400 are tagged
        /// GUIView 0.
        /// </summary>
        void GenerateAMRProfiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSecCBR = new List<int> { 5150, 7400 };
            List<int> ExBytesPerSecVBR = new List<int> { 4750, 5150, 5900, 6700, 7400, 7950, 10200, 12200 };
            List<int> ExSamplesPerSec = new List<int> { 8000 };

            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 1;
            af.Pass = 1;
            af.GroupID = 0;

            for (int s0 = 0; s0 < 1; s0++) // mono
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    af.SamplePerSec = ExSamplesPerSec[s1];
                    for (int c0 = 0; c0 < ExBytesPerSecVBR.Count(); c0++)
                    {
                        af.BytesPerSec = ExBytesPerSecVBR[c0];

                        af.GUIView = 1;
                        if (ExBytesPerSecCBR.Contains(ExBytesPerSecVBR[c0]))
                            af.GUIView = 0;
                        FullProfiles.Add(af);
                    } // BytesPerSecExList.Count
                } // SamplesPerSec

            } // Channels
        }


        /// <summary>
        /// Adds FLAC records tagged CbrVbr 2 with the fixed BytesPerSec 10000100, the same value
        /// AddWMVFormatsToArray gives VBR Windows Media records. 96000 Hz is kept only for 1 and 2
        /// channels, giving 8 + 8 + 7 + 7 = 30 records.
        /// </summary>
        void GenerateFLACProfiles(byte CodecID)
        {
            AudioFormatex af;

            List<int> ExBytesPerSecCBR = new List<int> { 8000, 16000, 24000 };
            List<int> ExSamplesPerSec = new List<int> { 8000, 16000, 22050, 24000, 32000, 44100, 48000, 96000 };

            af.CodecID = CodecID;
            af.BitsPerSample = 16;
            af.CbrVbr = 2;
            af.Pass = 1;
            af.GroupID = 0;

            for (int s0 = 0; s0 < 4; s0++) // 1 2 6 8
            {
                af.Channels = supportChannels[s0];
                for (int s1 = 0; s1 < ExSamplesPerSec.Count(); s1++)
                {
                    if (( supportChannels[s0] < 3 ) || (ExSamplesPerSec[s1] < 96000))
                    {
                        af.SamplePerSec = ExSamplesPerSec[s1];
                        af.GUIView = 1;
                        // GUIView 0 goes to records whose sample rate is one of the
                        // ExBytesPerSecCBR values: 8000, 16000 or 24000.
                        if (ExBytesPerSecCBR.Contains(ExSamplesPerSec[s1]))
                            af.GUIView = 0;
                        af.BytesPerSec = 10000100;
                        FullProfiles.Add(af);
                    }

                } // SamplesPerSec

            } // Channels
        }

        /// <summary>
        /// Enumerates the audio codecs known to the Windows Media Format SDK and registers each one
        /// that yields an accepted format. For each codec index it probes for formats first with
        /// VBR off, then with VBR on and one pass. If either probe finds any, both modes are
        /// enumerated into FullProfiles, and the per-codec entries are appended only when a format
        /// was actually kept.
        /// </summary>
        void GenerateWMAProfiles()
        {
            Guid MediaTypeAudio = new Guid("73647561-0000-0010-8000-00AA00389B71");
            WMFSDKFunctions.WMCreateProfileManager(out ProfileManager);

            CodecInfo3 = (IWMCodecInfo3)ProfileManager;
            int hr = 0;

            uint dwNumVCMCodecs;
            // If the count call fails, no Windows Media codecs are added and the catalog holds
            // only the built-ins.
            hr = CodecInfo3.GetCodecInfoCount(ref MediaTypeAudio, out dwNumVCMCodecs);

            if (hr >= 0)
            {
                for (uint i = 0; i < dwNumVCMCodecs; i++)
                {
                    bool AddCodec = false;
                    byte fIsVBR = 0;
                    byte dwVbrPasses = 0;

                    if ((GetNumberOfFormatsSupported(ref MediaTypeAudio, ref i, ref fIsVBR, ref dwVbrPasses)) > 0)
                    {
                        AddCodec = true;
                    }
                    else
                    {
                        fIsVBR = 1;
                        dwVbrPasses = 1;
                        if ((GetNumberOfFormatsSupported(ref MediaTypeAudio, ref i, ref fIsVBR, ref dwVbrPasses)) > 0)
                        {
                            AddCodec = true;
                        }
                    }

                    if (AddCodec)
                    {
                        // LastCodectype changes only when AddWMVFormatsToArray keeps a record, so
                        // comparing it with its starting value tells whether this codec added any
                        // records.
                        Guid Codectype = new Guid("00000000-0000-0000-0000-000000000000");
                        Guid LastCodectype = new Guid("00000000-0000-0000-0000-000000000000");

                        fIsVBR = 0;
                        dwVbrPasses = 0;
                        // Both calls must run before supportCodecsGUID.Add below. The records they
                        // add take CodecID from the current count, which becomes this codec's
                        // index once its entry is added.
                        AddWMVFormatsToArray(ref MediaTypeAudio, ref fIsVBR, ref dwVbrPasses, ref i, ref LastCodectype);
                        fIsVBR = 1;
                        dwVbrPasses = 1;
                        AddWMVFormatsToArray(ref MediaTypeAudio, ref fIsVBR, ref dwVbrPasses, ref i, ref LastCodectype);

                        if (LastCodectype != Codectype)
                        { 
         
                            List<string> l0;
                            l0 = new List<string>();
                            supportFileFormats.Add(l0);
                            // Same index rule as in the constructor: the new list sits at the
                            // current count of supportCodecsGUID.
                            supportFileFormats[supportCodecsGUID.Count].Add("wmv");
                            supportFileFormats[supportCodecsGUID.Count].Add("wma");

                            List<string> l1 = new List<string>();
                            List<byte> l1ID = new List<byte>();
                            supportCodecGroups.Add(l1);
                            supportCodecGroupsID.Add(l1ID);
                            l1.Add("WMV"); l1ID.Add(0);
                            l1.Add("WMA"); l1ID.Add(0);

                            // The codec id string is either a symbolic subtype name or the Guid's
                            // text, as returned by CodecGUID2string.
                            supportCodecsGUID.Add(CodecGUID2string(ref LastCodectype));
                            string szCodecName = "";
                            uint dwCodecNameLen = 0;
                            // The first call, with a null buffer, returns the name length; the
                            // second call fills a buffer of that length, and the trailing NULs are
                            // then trimmed.
                            if (CodecInfo3.GetCodecName(ref MediaTypeAudio, i, null, ref dwCodecNameLen) == S_OK)
                            {
                                StringBuilder codecName = new StringBuilder((int)dwCodecNameLen);
                                if (CodecInfo3.GetCodecName(ref MediaTypeAudio, i, codecName, ref dwCodecNameLen) == S_OK)
                                {
                                    szCodecName = codecName.ToString().TrimEnd('\x0000');
                                    // Six known subtypes get fixed display names; any other codec
                                    // keeps the SDK name, with "Windows Media Audio" shortened to
                                    // "WMA".
                                    szCodecName = szCodecName.Replace("Windows Media Audio", "WMA");
                                    if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_WMSP1)
                                    {
                                        supportCodecsName.Add("WMA Voice");
                                    }
                                    else if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudioV8)
                                    {
                                        supportCodecsName.Add("WMA");
                                    }
                                    else if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudioV9)
                                    {
                                        supportCodecsName.Add("WMA Pro");
                                        // The Pro and Lossless codecs also join the XBOX group as
                                        // GroupID 1, so only their records with at most 6 channels
                                        // match that group.
                                        l1.Add("XBOX"); l1ID.Add(1);
                                    }
                                    else if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudio_Lossless)
                                    {
                                        supportCodecsName.Add("WMA Lossless");
                                        l1.Add("XBOX"); l1ID.Add(1);
                                    }
                                    else if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_MP3)
                                    {
                                        supportCodecsName.Add("WM_MP3");
                                    }
                                    else if (LastCodectype == WMFSDKFunctions.WMMEDIASUBTYPE_PCM)
                                    {
                                        supportCodecsName.Add("WM_PCM");
                                    }
                                    else
                                    {
                                        supportCodecsName.Add(szCodecName);

                                    }

                                    // Lossless is decided from the SDK name after shortening, so
                                    // this is a test on the text rather than on the subtype.
                                    if (szCodecName.Contains("Lossless"))
                                        supportCodecsLossless.Add(1);
                                    else
                                        supportCodecsLossless.Add(0);
                                    // No Windows Media codec is flagged any-bitrate.
                                    supportCodecsAnyBitrate.Add(0);
                                }
                            }
                        }
                    }

                } // dwNumVCMCodecs
            }
        }

        /// <summary>
        /// Returns the live result list from the last SetFilter call, not a copy.
        /// </summary>
        public List<string> GetGroups()
        {
            return outlistGroups;
        }

        public List<string> GetFormats()
        {
            return outlistFormats;
        }

        /// <summary>
        /// The codec id and name results are never sorted; they keep the order in which matching
        /// records were found, which follows codec registration.
        /// </summary>
        public List<string> GetCodecsGUID()
        {
            return outlistCodecsGUID;
        }

        public List<string> GetCodecsName()
        {
            return outlistCodecsName;
        }

        public List<byte> GetChannels()
        {
            return outlistChannels;
        }

        public List<int> GetSamplePerSec()
        {
            return outlistSamplePerSec;
        }

        public List<int> GetBytesPerSec()
        {
            return outlistBytesPerSec;
        }

        public List<byte> GetBitsPerSample()
        {
            return outlistBitsPerSample;
        }

        public List<byte> GetCbrVbr()
        {
            return outlistCbrVbr;
        }

        public List<byte> GetPass()
        {
            return outlistPass;
        }

        /// <summary>
        /// Resets every filter to its wildcard value; the result lists keep their contents until
        /// the next SetFilter. Always returns true.
        /// </summary>
        public bool SetDefaultProperties()
        {
            propGroup = "";
            propFormat = "";
            propCodecsGUID = "";
            propCodecsName = "";
            propChannels = 0;
            propSamplePerSec = 0;
            propBytesPerSec = 0;
            propBitsPerSample = 0;
            propCbrVbr = 0;
            propPass = 0;
            propGUIView = 0;
            return true;
        }

        /// <summary>
        /// Rebuilds the result lists from FullProfiles and the current filters. A record passes
        /// only if its GroupID matches the wanted group ID, its codec supports the wanted format,
        /// and every filter that is set equals the record's value. Each passing record adds its
        /// distinct values to the lists. Always returns true, even when nothing matches and every
        /// list is empty.
        /// </summary>
        public bool SetFilter()
        {
            outlistGroups.Clear();
            outlistFormats.Clear();
            outlistCodecsGUID.Clear();
            outlistCodecsName.Clear();
            outlistChannels.Clear();
            outlistSamplePerSec.Clear();
            outlistBytesPerSec.Clear();
            outlistBitsPerSample.Clear();
            outlistCbrVbr.Clear();
            outlistPass.Clear();

            for (int p = 0; p < FullProfiles.Count(); p++)
            {
                AudioFormatex ap = FullProfiles[p];
                List<string> codecGroups = supportCodecGroups[ap.CodecID];
                // With no group filter the wanted ID is 0, so GroupID 1 and 2 copies are reached
                // only when a group is named.
                byte wantedID =  0;

                if (propGroup.Length != 0)
                {
                    // Codecs that lack the named group are skipped. Example: "FLV" sits at index 8
                    // with ID 1 for MP3, so only MP3's 44100, 22050 and 11025 Hz copies pass,
                    // while for AAC "FLV" maps to ID 0.
                    int groupIndex = codecGroups.IndexOf(propGroup);
                    if (groupIndex < 0) continue; 
                    List<byte> codecGroupIds = supportCodecGroupsID[ap.CodecID];
                    wantedID = codecGroupIds[groupIndex];
                }

                if (ap.GroupID == wantedID)
                {
                    List<string> fileFormats = supportFileFormats[ap.CodecID];
                    if (propFormat.Length != 0)
                    {
                        if (!fileFormats.Contains(propFormat)) continue;

                        // MP3 (codec 0) in a format containing "mp4" drops rates up to 12000.
                        // Otherwise, a format containing "swf" keeps only 44100, 22050 and 11025
                        // Hz. Both checks are substring tests on the format filter.
                        if (ap.CodecID == 0 && propFormat.Contains("mp4"))
                        {
                            if (ap.SamplePerSec <= 12000) continue;
                        }
                        else if (propFormat.Contains("swf"))
                        {
                            if (ap.SamplePerSec != 44100 && ap.SamplePerSec != 22050 && ap.SamplePerSec != 11025 ) continue;
                        }
                    }


                    // Each nested test is passed automatically when its filter is empty or zero.
                    // The GUIView test differs: a filter of 0 accepts any tag unless the codec is
                    // any-bitrate, which then needs GUIView 0, and a non-zero filter needs an
                    // exact match.
                    if (propCodecsGUID.Length == 0 || supportCodecsGUID[ap.CodecID] == propCodecsGUID)
                        if (propCodecsName.Length == 0 || supportCodecsName[ap.CodecID] == propCodecsName)
                            if (propChannels == 0 || ap.Channels == propChannels)
                                if (propSamplePerSec == 0 || ap.SamplePerSec == propSamplePerSec)
                                    if (propBytesPerSec == 0 || ap.BytesPerSec == propBytesPerSec)
                                        if (propBitsPerSample == 0 || ap.BitsPerSample == propBitsPerSample)
                                            if (propCbrVbr == 0 || ap.CbrVbr == propCbrVbr)
                                                if (propPass == 0 || ap.Pass == propPass)
                                                    if ((propGUIView == 0 && supportCodecsAnyBitrate[ap.CodecID] != 1) || ap.GUIView == propGUIView)
                                                    {
                                                        // Without a group filter, every group name of the
                                                        // codec is offered regardless of its ID; with one,
                                                        // only that name is offered. Formats follow the same
                                                        // rule on the next line.
                                                        if (propGroup.Length == 0) { for (int e0 = 0; e0 < codecGroups.Count(); e0++) if (!outlistGroups.Contains(codecGroups[e0])) outlistGroups.Add(codecGroups[e0]); }
                                                        else if (!outlistGroups.Contains(propGroup)) outlistGroups.Add(propGroup);

                                                        if (propFormat.Length == 0) { for (int e0 = 0; e0 < fileFormats.Count(); e0++) if (!outlistFormats.Contains(fileFormats[e0])) outlistFormats.Add(fileFormats[e0]); }
                                                        else if (!outlistFormats.Contains(propFormat)) outlistFormats.Add(propFormat);

                                                        if (!outlistCodecsGUID.Contains(supportCodecsGUID[ap.CodecID])) outlistCodecsGUID.Add(supportCodecsGUID[ap.CodecID]);
                                                        if (!outlistCodecsName.Contains(supportCodecsName[ap.CodecID])) outlistCodecsName.Add(supportCodecsName[ap.CodecID]);
                                                        if (!outlistChannels.Contains(ap.Channels)) outlistChannels.Add(ap.Channels);
                                                        if (!outlistSamplePerSec.Contains(ap.SamplePerSec)) outlistSamplePerSec.Add(ap.SamplePerSec);
                                                        if (!outlistBytesPerSec.Contains(ap.BytesPerSec)) outlistBytesPerSec.Add(ap.BytesPerSec);
                                                        if (!outlistBitsPerSample.Contains(ap.BitsPerSample)) outlistBitsPerSample.Add(ap.BitsPerSample);
                                                        if (!outlistCbrVbr.Contains(ap.CbrVbr)) outlistCbrVbr.Add(ap.CbrVbr);
                                                        if (!outlistPass.Contains(ap.Pass)) outlistPass.Add(ap.Pass);
                                                    }
                }
            }

            //Sort the arrays
            outlistGroups.Sort();
            outlistFormats.Sort();
            outlistChannels.Sort();
            outlistSamplePerSec.Sort();
            outlistBytesPerSec.Sort();
            outlistBitsPerSample.Sort();
            outlistCbrVbr.Sort();
            outlistPass.Sort();

            return true;
        }

        /// <summary>
        /// Returns the lossless flag of the first registered codec whose id string contains the
        /// argument as a substring, or false when none does. Because the match is by substring,
        /// "mp3" matches "libmp3lame", and a partial name stops at the earliest codec that contains
        /// it.
        /// </summary>
        public bool isLossless(string CodecGUID)
        {
            bool lossless = false;
            for (int s = 0; s < supportCodecsGUID.Count(); s++)
            {
                if (supportCodecsGUID[s].Contains(CodecGUID))
                {
                    if (supportCodecsLossless[s] == 0) { lossless = false; return lossless; }
                    else { lossless = true; return lossless; }
                }
            }
            return lossless;
        }

        /// <summary>
        /// Uses the same substring lookup against the any-bitrate flags. Among the registered
        /// codecs only "libfaac" carries 1, so for example "faac" returns true.
        /// </summary>
        public bool isAnyBitrate(string CodecGUID)
        {
            bool anyBitrate = false;
            for (int s = 0; s < supportCodecsGUID.Count(); s++)
            {
                if (supportCodecsGUID[s].Contains(CodecGUID))
                {
                    if (supportCodecsAnyBitrate[s] == 0) { anyBitrate = false; return anyBitrate; }
                    else { anyBitrate = true; return anyBitrate; }
                }
            }
            return anyBitrate;
        }
        /// <summary>
        /// Sets the codec enumeration settings that decide which formats GetCodecFormatCount and
        /// GetCodecFormat report for one codec index, and returns an HRESULT. The flag and the pass
        /// count are each sent as 4-byte integers, matching the sizeof(Int32) length.
        /// </summary>
        public int SetCodecVBRSettings(ref IWMCodecInfo3 pCodecInfo3, ref Guid guidCodecType, ref uint dwCodecIndex, ref byte fIsVBR, ref byte dwVBRPasses)
        {
            // Check if the input IWMCodecInfo3 Interface pointer is null.

            if (null == pCodecInfo3)
            {
                return E_INVALIDARG;
            }

            // VBR can be enabled/disabled for some codecs so call 
            // SetCodecEnumerationSetting to disable/enable VBR before the 
            // application calls GetCodecFormatCount or GetCodecFormat.

            int hr = pCodecInfo3.SetCodecEnumerationSetting(ref guidCodecType,
                      dwCodecIndex,
                      g_wszVBREnabled,
                      WMT_ATTR_DATATYPE.WMT_TYPE_BOOL,
                      BitConverter.GetBytes((int)(fIsVBR)),
                      sizeof(Int32));

            if (hr < 0)
            {
                // Turning VBR off on a codec that rejects the setting as unsupported counts as
                // success, so CBR enumeration still goes ahead; any other failure is returned at
                // once.
                if ((fIsVBR == 0) &&
                   (NS_E_UNSUPPORTED_PROPERTY == hr))
                {
                    hr = S_OK;
                }
                else
                {
                    return hr;
                }
            }

            // VBR passes can be changed for some codecs so if VBR is enabled call 
            // SetCodecEnumerationSetting to change the number of VBR passes before 
            // the application calls GetCodecFormatCount or GetCodecFormat.

            if (fIsVBR != 0)
            {
                // Set the number of VBR passes

                hr = pCodecInfo3.SetCodecEnumerationSetting(ref guidCodecType,
                        dwCodecIndex,
                        g_wszNumPasses,
                        WMT_ATTR_DATATYPE.WMT_TYPE_DWORD,
                        BitConverter.GetBytes((int)(dwVBRPasses)),
                        sizeof(Int32));
            }

            // With VBR off this is the result of the first setting, or S_OK after the unsupported
            // case; with VBR on it is the result of the pass-count setting.
            return hr;
        }
        /// <summary>
        /// Applies the VBR settings and returns how many formats the codec offers under them. A
        /// failure in either step returns 0, which the callers treat as no formats.
        /// </summary>
        uint GetNumberOfFormatsSupported(ref Guid guidStreamType, ref uint dwCodecIndex, ref byte fIsVBR, ref byte dwNumPasses)
        {
            int hr;
            uint dwNumFormatsSupported = 0;

            hr = SetCodecVBRSettings(ref CodecInfo3,
                                     ref guidStreamType,
                                     ref dwCodecIndex,
                                     ref fIsVBR,
                                     ref dwNumPasses);

            if (hr >= 0)
            {
                hr = CodecInfo3.GetCodecFormatCount(ref guidStreamType,
                                                    dwCodecIndex,
                                                    out dwNumFormatsSupported);
            }

            if (hr < 0)
            {
                return 0;
            }

            return dwNumFormatsSupported;
        }

        /// <summary>
        /// Applies the given VBR mode, then reads each of the codec's formats and turns it into up
        /// to two records tagged with the current supportCodecsGUID.Count as CodecID. The
        /// GetCodecFormat calls rely on the enumeration settings just applied through
        /// GetNumberOfFormatsSupported. guidCodecType is set to the subtype of each kept format.
        /// Returns the HRESULT of the last GetCodecFormat call, or 0 when there are no formats.
        /// </summary>
        int AddWMVFormatsToArray(ref Guid guidStreamType, ref byte fIsVBR, ref byte dwNumVBRPasses, ref uint dwCodecIndex, ref Guid guidCodecType)
        {
            int hr = 0;
            uint dwNumFormatsSupported = GetNumberOfFormatsSupported(
                                            ref guidStreamType,
                                            ref dwCodecIndex,
                                            ref fIsVBR,
                                            ref dwNumVBRPasses);

            for (uint dwFormatIndex = 0; dwFormatIndex < dwNumFormatsSupported; dwFormatIndex++)
            {
                IWMStreamConfig pIWMStreamConfig;
                hr = CodecInfo3.GetCodecFormat(
                        ref guidStreamType,
                        dwCodecIndex,
                        dwFormatIndex,
                        out pIWMStreamConfig);
                if (hr >= 0)
                {
                    IWMMediaProps pIWMMediaProps = (IWMMediaProps)pIWMStreamConfig;

                    uint dwMediaTypeSize = 0;
                    // Called with a zero pointer, GetMediaType only reports the needed size; the
                    // buffer is then allocated to that size and the second call fills it.
                    hr = pIWMMediaProps.GetMediaType(IntPtr.Zero, ref dwMediaTypeSize);
                    IntPtr pMediaTypeBuff = IntPtr.Zero;
                    try
                    {
                        pMediaTypeBuff = Marshal.AllocHGlobal((int)dwMediaTypeSize);

                        pIWMMediaProps.GetMediaType(pMediaTypeBuff, ref dwMediaTypeSize);
                        WM_MEDIA_TYPE pMediaType = (WM_MEDIA_TYPE)Marshal.PtrToStructure(pMediaTypeBuff,
                                                                               typeof(WM_MEDIA_TYPE));

                        // The block that pbFormat points to is read as a WAVEFORMATEX, supplying
                        // channels, rate, bits per sample and average bytes per second.
                        WAVEFORMATEX pFormatEx = (WAVEFORMATEX)Marshal.PtrToStructure(pMediaType.pbFormat,
                                                                               typeof(WAVEFORMATEX));

                        AudioFormatex pAudioFormatEx;


                        pAudioFormatEx.CodecID = (byte)(supportCodecsGUID.Count);
                        pAudioFormatEx.BitsPerSample = (byte)(pFormatEx.wBitsPerSample);

                        // CbrVbr becomes 1 for CBR and 2 for VBR.
                        pAudioFormatEx.CbrVbr = (byte)(fIsVBR + 1);
                        pAudioFormatEx.GroupID = 0;
                        // Pass becomes passes + 1 only above one pass. GenerateWMAProfiles calls
                        // this with 0 and 1 passes, so there Pass is always 1.
                        if (dwNumVBRPasses > 1)
                            pAudioFormatEx.Pass = (byte)(dwNumVBRPasses + 1);
                        else pAudioFormatEx.Pass = 1;
                        pAudioFormatEx.GUIView = 1;
                        pAudioFormatEx.Channels = (byte)(pFormatEx.nChannels);
                        pAudioFormatEx.SamplePerSec = pFormatEx.nSamplesPerSec;
                        if (fIsVBR == 0)
                        {
                            // The quotient uses integer division before the float cast.
                            // Constant-rate formats need at least 5 blocks per second when they
                            // average 4000 bytes per second or more, otherwise at least 3.
                            // Example: 16000 bytes/s with 3200-byte blocks gives 5 and is kept as
                            // 128000, while 4000-byte blocks give 4 and the format is dropped.
                            if ((float)(pFormatEx.nAvgBytesPerSec / pFormatEx.nBlockAlign) >= (pFormatEx.nAvgBytesPerSec >= 4000 ? 5f : 3f))
                            {
                                pAudioFormatEx.BytesPerSec = pFormatEx.nAvgBytesPerSec * 8;
                                // After the ×8, the value is kept only when it lies strictly
                                // between 1000 and 2000000.
                                if (pAudioFormatEx.BytesPerSec > 1000 && pAudioFormatEx.BytesPerSec < 2000000)
                                {
                                    guidCodecType = pMediaType.subtype;
                                    FullProfiles.Add(pAudioFormatEx);
                                }
                            }
                        }
                        else
                            if (pFormatEx.nAvgBytesPerSec == 2147483492)
                            {
                                // VBR formats are kept only when the average equals 2147483492.
                                // BytesPerSec then becomes 2147483492 − 2147483392 + 10000000 =
                                // 10000100, the same value FLAC records use.
                                pAudioFormatEx.BytesPerSec = pFormatEx.nAvgBytesPerSec - 2147483392 + 10000000;
                                guidCodecType = pMediaType.subtype;
                                FullProfiles.Add(pAudioFormatEx);
                            }

                        // group 1 takes formats with up to 6 channels
                        pAudioFormatEx.GroupID = 1;
                        if (pFormatEx.nChannels < 7)
                        {
                            // Channels and rate are reassigned to the same values as before. The
                            // GroupID 0 record was already copied into the list, so switching
                            // GroupID to 1 leaves that entry unchanged.
                            pAudioFormatEx.Channels = (byte)(pFormatEx.nChannels);
                            pAudioFormatEx.SamplePerSec = pFormatEx.nSamplesPerSec;
                            if (fIsVBR == 0)
                            {
                                if ((float)(pFormatEx.nAvgBytesPerSec / pFormatEx.nBlockAlign) >= (pFormatEx.nAvgBytesPerSec >= 4000 ? 5f : 3f))
                                {
                                    pAudioFormatEx.BytesPerSec = pFormatEx.nAvgBytesPerSec * 8;
                                    if (pAudioFormatEx.BytesPerSec > 1000 && pAudioFormatEx.BytesPerSec < 2000000)
                                    {
                                        guidCodecType = pMediaType.subtype;
                                        FullProfiles.Add(pAudioFormatEx);
                                    }
                                }
                            }
                            else
                                if (pFormatEx.nAvgBytesPerSec == 2147483492)
                                {
                                    pAudioFormatEx.BytesPerSec = pFormatEx.nAvgBytesPerSec - 2147483392 + 10000000;
                                    guidCodecType = pMediaType.subtype;
                                    FullProfiles.Add(pAudioFormatEx);
                                }
                        }// GroupID 1
                    }
                    finally
                    {
                        // The finally block runs even if marshalling throws, so the unmanaged
                        // buffer is freed and the per-format COM object is released on every path.
                        if (pMediaTypeBuff != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(pMediaTypeBuff);
                        }
                        Marshal.ReleaseComObject(pIWMMediaProps);
                    }
                }
            }

            return hr;
        }


        /// <summary>
        /// Turns a subtype Guid into the codec id string stored in supportCodecsGUID. Six known
        /// subtypes get symbolic names; any other Guid gets its default text form of hyphen-grouped
        /// hex digits.
        /// </summary>
        string CodecGUID2string(ref Guid guid)
        {

            string szBuffer = guid.ToString();
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_WMSP1) return "WMMEDIASUBTYPE_WMSP1";
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudioV8) return "WMMEDIASUBTYPE_WMAudioV8";
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudioV9) return "WMMEDIASUBTYPE_WMAudioV9";
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_WMAudio_Lossless) return "WMMEDIASUBTYPE_WMAudio_Lossless";
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_MP3) return "WMMEDIASUBTYPE_MP3";
            if (guid == WMFSDKFunctions.WMMEDIASUBTYPE_PCM) return "WMMEDIASUBTYPE_PCM";



            return szBuffer;
        }
    }
}
