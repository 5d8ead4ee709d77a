/*
 * Writes one audio track of a media file into a new audio container, by one of two routes chosen
 * per request. When the quality entry's format type is M4fMediaProxyAACVideoAVC1 and its audio
 * codec is AAC, AddAACHeader downloads the start of the remote file to learn the codec setup. It
 * then muxes raw samples read back to back from the local file, using the sample sizes in the
 * track info. Otherwise a media source opens the local file, tracks of other types are disabled
 * and a converter saves the chosen track. Both routes get the output format name from
 * ProcessFormatBSTR and report ExtractionError codes cast to uint.
 */
using System;
using AlvaLin;
using ValviNia;
using FMMediaSourceLib;
using WelroTo;
using FMCoreLib;
using ValriNo;
using System.IO;
using GlobalSettings;
using System.Net;

namespace TrackDownloaderLib
{
    public static class AudioExtractor
    {
        /// <summary>
        /// Track-type value passed to GetTrackCount before the filtering loop in ExtractAudioTrack,
        /// which then walks positions 0 to count-1.
        /// </summary>
        private const int TRACK_TYPE_ALL = 240;

        /// <summary>
        /// Builds outfile from the headerless sample stream in infile. The codec description comes
        /// from a media source opened on the downloaded start of url. Each packet's length comes
        /// from trackInfo.DemuxInfo.SampleSizeInfo, so infile must begin with exactly those samples
        /// in that order. Returns TRACK_EXTRACTION_OK only after every listed sample was written
        /// and both the muxer and the source were closed.
        /// </summary>
        static uint AddAACHeader(string url, string infile, string outfile, TrackDownloadInfo trackInfo, CodecID codecID)
        {
            using (FileStream fsIn = new FileStream(infile, FileMode.Open, FileAccess.Read))
            {
                // Only the codec format is taken from this source; all sample bytes come from
                // infile.
                string header = DownloadHeader(url);
                // Each Activator call here creates a COM object from a CLSID and casts it to the
                // interface the code uses.
                MediaSourceFile msSource = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D277BB23-C17D-49C3-9991-052911DBF47A")));

                var res = msSource.Open(header);
                if (res != (int)FMCoreGeneralError.FM_OK)
                {
                    return (uint)ExtractionError.TRACK_EXTRACTION_OPEN_FILE_FAILED;
                }

                // The dynamic result is assigned to IFormatCodecBase at run time, and that same
                // object is later handed to the muxer as the track format.
                dynamic codecFormat = msSource.GetTrackCodecFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber);

                IFormatCodecBase codec = codecFormat;
                codec.IsUseExtraData = (int)FMCoreGeneralLogical.FM_TRUE;

                FormatFile formatFile = (FormatFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5CA42ABA-47BB-43DA-9AD2-A7C125A31F3D")));
                // An unsupported codec makes ProcessFormatBSTR throw, and the exception leaves
                // this method rather than becoming an ExtractionError.
                formatFile.FormatBSTR = ProcessFormatBSTR(codecID);

                FMMuxer fmMuxer = (FMMuxer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("FEFF2B54-DFED-40AB-A28C-C2FF864FFCAD")));
                fmMuxer.SetFileFormat(formatFile);
                fmMuxer.SetTrackFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, codec);

                // File format and track format are set on the muxer before Create opens outfile.
                res = fmMuxer.Create(outfile);
                if (res != (int)FMCoreGeneralError.FM_OK)
                {
                    return (uint)ExtractionError.TRACK_EXTRACTION_CREATE_FILE_FAILED;
                }

                // Samples are read in order with no seeking, so entry i of SampleSizeInfo must
                // describe the i-th sample in infile. For example, sizes [300, 280] read bytes
                // 0–299 and then 300–579.
                for (int i=0; i < trackInfo.DemuxInfo.SampleSizeInfo.Count; i++)
                {
                    int size = trackInfo.DemuxInfo.SampleSizeInfo[i];
                    // A negative size, or one larger than the bytes left in infile, is rejected
                    // before allocating, so a bad table entry ends with TRACK_EXTRACTION_FAILED
                    // instead of a short packet.
                    if (size < 0 || size > fsIn.Length - fsIn.Position)
                    {
                        return (uint)ExtractionError.TRACK_EXTRACTION_FAILED;
                    }

                    Byte[] packet = new Byte[size];
                    int readBytes = fsIn.Read(packet, 0, size);
                    
                    // Stream.Read may return fewer bytes than requested; a short read counts as
                    // failure and is not retried.
                    if (readBytes != size)
                    {
                        return (uint)ExtractionError.TRACK_EXTRACTION_FAILED;
                    }

                    MediaDataPacket passObject = (MediaDataPacket)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("B16D8C7D-D69F-4DE9-A6D8-805B2141D1B2")));
                    passObject.PutPacketData(packet);
                    // Packets carry no timing: Time is Int64.MinValue, Duration is 0 and every
                    // sample is flagged SAMPLE_SYNC. TrackID gets the track type value, the same
                    // one passed as the track type to SetTrackFormat.
                    passObject.Time = System.Int64.MinValue;
                    passObject.Duration = 0;
                    passObject.Flags = (int)FMCoreMediaDataFlags.SAMPLE_SYNC;
                    passObject.TrackID = (int)trackInfo.TrackType;

                    fmMuxer.WritePacket(passObject);
                }

                // The muxer is closed before the header source.
                fmMuxer.Close();

                msSource.Close();
            }

            return (uint)ExtractionError.TRACK_EXTRACTION_OK;
        }

        /// <summary>
        /// Copies the first part of url's response into a new temp file and returns its path. The
        /// total is checked before each write, so the file ends with the write that takes it to
        /// 0x80000 bytes or more, or at end of stream if that comes first. Path.GetTempFileName has
        /// already created the empty file, which is why FileMode.Open succeeds.
        /// </summary>
        static string DownloadHeader(string url)
        {
            int maxHeaderSize = 0x80000;

            string tempName = Path.GetTempFileName();
            HttpWebRequest httpWebRequest = HttpGen.Instance().CreateRequest(url);
            using (HttpWebResponse response = HttpGen.Instance().GetResponse(httpWebRequest))
            using (Stream stream = response.GetResponseStream())
            {

                byte[] buffer = new byte[0x80000];
                int bytesRead = 0;
                int offset = 0;
                using (FileStream fs = new FileStream(tempName, FileMode.Open, FileAccess.Write))
                {
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                    {

                        if (offset >= maxHeaderSize)
                            break;
                        fs.Write(buffer, 0, bytesRead);
                        offset += bytesRead;
                    }
                }
            }          

            return tempName;
        }

        /// <summary>
        /// Extracts through the caller's media source: it opens infile, disables tracks of other
        /// types and has a converter save the chosen track to outfile. The result stays
        /// TRACK_EXTRACTION_OK unless Open or Save reports failure.
        /// </summary>
        public static uint ExtractAudioTrack(string infile, string outfile, TrackDownloadInfo trackInfo,
            AlvaLin.CodecID codecID, MediaSourceFile mSource)
        {
            uint result = (uint)ExtractionError.TRACK_EXTRACTION_OK;
            using (FileStream fsIn = new FileStream(infile, FileMode.Open, FileAccess.Read))
            {
                int res = mSource.Open(infile);

                if (res != (int)FMCoreGeneralError.FM_OK)
                {
                    result = (uint)ExtractionError.TRACK_EXTRACTION_OPEN_FILE_FAILED;
                }

                if (result == (uint)ExtractionError.TRACK_EXTRACTION_OK)
                {
                    dynamic codecFormat = mSource.GetTrackCodecFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber);  
                    IFormatCodecBase iAAC = codecFormat;
                    iAAC.GetExtraData();
                    iAAC.IsUseExtraData = (int)FMCoreGeneralLogical.FM_TRUE;

                    // Only the track type is compared, so other tracks of the same type as the
                    // chosen one stay enabled.
                    int tracksNumb = mSource.GetTrackCount(TRACK_TYPE_ALL);
                    for (int pos = 0; pos < tracksNumb; pos++)
                    {
                        int trType = 0;
                        int trNumb = 0;
                        mSource.GetTrackIndex(pos, out trType, out trNumb);

                        if (trType != (int)trackInfo.TrackType)
                        {
                            mSource.SetTrackEnabled(trType, trNumb, (int)FMCoreGeneralLogical.FM_FALSE);
                        }
                    }

                    mSource.SetTrackCompressed((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, (int)FMCoreGeneralLogical.FM_TRUE);

                    FormatFile formF = (FormatFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("5CA42ABA-47BB-43DA-9AD2-A7C125A31F3D")));
                    formF.FormatBSTR = ProcessFormatBSTR(codecID);
                    

                    // The converter gets the same kind of format name and codec object as the
                    // muxer route, then the already opened source.
                    ValviNia.VideoConverter vConverter = (ValviNia.VideoConverter)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3777ECF9-632B-4580-9963-0E71C60C64AA")));
                    vConverter.SetFileFormat(formF);
                    vConverter.SetTrackFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, iAAC);
                    vConverter.SetSource(mSource);

                    // When Save reports success, the thread polls Progress every 100 ms and
                    // returns only once it is negative. There is no timeout, so a Progress that
                    // never drops below zero blocks this call.
                    if (vConverter.Save(outfile) != (int)FMCoreGeneralError.FM_OK)
                    {
                        result = (uint)ExtractionError.TRACK_EXTRACTION_FAILED;

                    }

                    else
                    {
                        while (vConverter.Progress >= 0)
                        {
                            System.Threading.Thread.Sleep(100);
                        }                        
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Maps the codec to the name set on FormatFile.FormatBSTR: AAC gives "ipod", the three MP3
        /// variants give "mp3" and Vorbis gives "ogg". Any other codec throws, so the null start
        /// value is never returned.
        /// </summary>
        static string ProcessFormatBSTR(CodecID codecID)
        {
            string formatName = null;

            switch (codecID)
            {
                
                case CodecID.FM_CODEC_ID_AAC:
                    formatName = "ipod";
                    break;

                case CodecID.FM_CODEC_ID_MP3:
                case CodecID.FM_CODEC_ID_MP3ADU:
                case CodecID.FM_CODEC_ID_MP3ON4:
                    formatName = "mp3";
                    break;
                                   
                case CodecID.FM_CODEC_ID_VORBIS:
                    formatName = "ogg";
                    break;

                default:
                    throw new Exception("Unsupported codec ID : " + codecID);             

            }

            return formatName;
        }

        /// <summary>
        /// The header-based route needs both the M4fMediaProxyAACVideoAVC1 format type and an AAC
        /// audio codec, and only that route reads qInfo.m_url. Every other case gets a fresh media
        /// source for the local file.
        /// </summary>
        public static uint ExtractAudioTrack(string infile, string outfile,
            QualityInfo qInfo, TrackDownloadInfo trackInfo)
        {
            uint result = (uint)ExtractionError.TRACK_EXTRACTION_OK;

            if (((int)qInfo.m_formatType == (int)M4fDecodeMediaType.M4fMediaProxyAACVideoAVC1) &&
                (qInfo.m_audio.CodecID == CodecID.FM_CODEC_ID_AAC))
            {
                result = AddAACHeader(qInfo.m_url, infile, outfile, trackInfo, qInfo.m_audio.CodecID);
            }
            else
            {
                MediaSourceFile mSource = (MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D277BB23-C17D-49C3-9991-052911DBF47A")));
                result = ExtractAudioTrack(infile, outfile, trackInfo, qInfo.m_audio.CodecID, mSource);
            }

            return result;
        }

        
    }
}
