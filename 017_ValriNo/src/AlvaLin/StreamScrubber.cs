/*
 * Checks each quality link of a SingleVideoInfo, fills in its size, stream parameters and a
 * preview image, and drops links found dead. Detector.Open resets a pending-link counter, tags
 * each link as HTTP or RTMP from its URL prefix, resolves the mode, and queues one thread-pool
 * work item per link. Each work item reports through ProcessDetectResult, and isCompleted turns
 * true once the counter reaches zero. DetectorHelper does the per-link work: a light check sends
 * HEAD requests for HTTP links or starts an RTMP stream and parses its dump text. A full check
 * downloads the start of the file to a temp file, opens it with MediaSourceFile to read parameters
 * and grabs a frame for the preview. RTMP and full checks share one static lock, so across all
 * Detector instances they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using ValriNo;
using AlvaLin;
using WelroTo;
using PrineLinSourceLib;
using PrineLinUtilsLib;
using SelraTiaBaseLib;
using MyDownloader.Extension.Protocols;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using System.Net;

namespace AlvaLin
{
    #region Internal structures
    /// <summary>
    /// Open returns before the queued checks finish, so callers poll isCompleted; meanwhile
    /// info.VideoLink can shrink as dead links are removed from it.
    /// </summary>
    public class Detector :
    IDetector
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        // обращение к информации о видео
        private SingleVideoInfo m_videoInfo;
        // для управление одновременным доступом к совместно используемым данным сценария 
        private System.Object m_lock = new System.Object();
        // для определения статуса работы Detector-а
        private int m_needProcess = -1;

        public Detector()
        {
        }

        //статус работы Detector-а
        public bool isCompleted
        {
            get
            {
                // The counter is -1 until Open runs, so isCompleted is false before then; Open on
                // an empty VideoLink sets it to 0 and completes at once.
                return m_needProcess == 0;
            }
        }

        public uint Error
        {
            get
            {
                // Constant 0; failures show up only as links removed from VideoLink.
                return 0;
            }
        }

        /// <summary>
        /// Установление информации о видео
        /// </summary>
        /// <param name="info">Информация о видео</param>
        /// <param name="level">Режим</param>
        /// <returns>true - удачное завершение</returns>
        public bool Open(SingleVideoInfo info, DetectMode level)
        {
            // сколько ссылок нужно обработать
            m_needProcess = info.VideoLink.Count;
            // установка информации о видео
            m_videoInfo = info;
            // назначить протоколы ссылкам
            DetectorHelper.AssingProtocol(m_videoInfo);
            // This check runs again inside the recursive call, so an AUTO choice of FFMPEG is also
            // turned into NORMAL while a proxy is in use.
            if (GlobalSettings.HttpGen.Instance().UseProxy && level == DetectMode.FFMPEG)
            {
                level = DetectMode.NORMAL;
            }
            if (level == DetectMode.NORMAL || level == DetectMode.FFMPEG)
            {
                ProcessDetect(info, level);
            }
            else if (level == DetectMode.AUTO)
            {
                AutoDetectHelper.Detect(info, out level);
                // Re-entering Open repeats the counter reset and protocol tagging with the
                // resolved mode.
                Open(info, level);
            }
            else if (level == DetectMode.MEDIANFOLIB)
            {
                // No link is checked or removed in this mode, and isCompleted is true immediately.
                m_needProcess = 0;
            }
            // True on every path, while the queued checks may still be running.
            return true;
        }

        /// <summary>
        /// Обработка v_url 
        /// </summary>
        /// <param name="info">Информация о видео</param>
        /// <param name="level">Режим</param>
        private void ProcessDetect(SingleVideoInfo info, DetectMode level)
        {
            // ProcessDetectResult removes dead links from info.VideoLink on worker threads, so the
            // loop walks a copy instead of the live list.
            List<QualityInfo> links = new List<QualityInfo>(info.VideoLink);
            for (int k = 0; k < links.Count; k++)
            {
                // Declared inside the loop so each queued lambda captures its own link rather than
                // the last one.
                QualityInfo qInfo = links[k];
                // RTMP links always take the light path, even in FFMPEG mode, because the full check
                // reads the stream over HTTP.
                if (level == DetectMode.NORMAL || qInfo.m_protocol == Protocol.RTMP)
                {
                    ThreadPool.QueueUserWorkItem(o =>
                        ProcessDetectResult(DetectorHelper.ProcessNormalDetect(qInfo)));
                }
                else
                {
                    //создать экземпляр COM объекта MediaSourceFile
                    MediaSourceFile mSource = new MediaSourceFile();

                    // Each link gets its own MediaSourceFile, created on the calling thread and
                    // handed to its work item.
                    ThreadPool.QueueUserWorkItem(o =>
                        ProcessDetectResult(DetectorHelper.ProcessFFMpegDetect(qInfo, mSource))
                        );
                }
            }
        }

        //обработка результата операции 
        private void ProcessDetectResult(DetectorHelper.DetectResult detectResult)
        {
            // Work items finish concurrently and all write m_videoInfo and the counter, so every
            // update happens under this lock.
            lock (m_lock)
            {
                if (detectResult.isAlive)
                {
                    // Set only while still zero, so the first alive result with a non-zero
                    // duration sticks.
                    if (m_videoInfo.m_duration == 0) m_videoInfo.m_duration = detectResult.duration; 
                    // Missing stream parameters get defaults here: 25 fps, 44100 Hz, 2 channels.
                    if (detectResult.QualityInfo.m_video.FrameRate == 0) detectResult.QualityInfo.m_video.FrameRate = 25;
                    if (detectResult.QualityInfo.m_audio.SampleRate == 0) detectResult.QualityInfo.m_audio.SampleRate = 44100;
                    if (detectResult.QualityInfo.m_audio.Channels == 0) detectResult.QualityInfo.m_audio.Channels = 2;
                    // The result's own frame is used only if no preview is set yet; otherwise,
                    // with a thumbnail URL present, every alive result downloads it again and
                    // overwrites PreviewBitmap.
                    if (m_videoInfo.PreviewBitmap == null && detectResult.preview != null)
                    {
                        // определить превью
                        m_videoInfo.PreviewBitmap = detectResult.preview;
                    }
                    else if (!string.IsNullOrEmpty(m_videoInfo.m_thumbnail))
                    {
                        // определить превью
                        m_videoInfo.PreviewBitmap = ProcessPreview(m_videoInfo.m_thumbnail, detectResult.QualityInfo);
                    }
                }
                else
                {
                    // The result holds the same QualityInfo object found in VideoLink, so this
                    // removes that link from the caller's list.
                    m_videoInfo.VideoLink.Remove(detectResult.QualityInfo);
                }
                // Decremented last, so isCompleted cannot turn true before this result's updates
                // are in place.
                m_needProcess--;
            }
        }

        //процесс обработки предварительного просмотра видео - как обрабатывать превью
        private static Bitmap ProcessPreview(string url, QualityInfo qInfo)
        {
            // Tries the thumbnail URL without cookies first, then with the link's cookies; yields
            // null when both fail or the image cannot be decoded.
            HttpWebRequest request;           
            HttpWebResponse response = null;
            Bitmap preview = null;

            //пробуем получить ответ без куки
            try
            {
                request = GlobalSettings.HttpGen.Instance().CreateRequest(url);
                response = GlobalSettings.HttpGen.Instance().GetResponse(request);
            }
            catch (Exception e)
            {
                Logger.WarnException("Getting responce without cookie failed", e);
            }
            // Reached when the first try threw or returned null.
            if (response == null)
                try
                {
                    // пробуем с куки
                    request = GlobalSettings.HttpGen.Instance().CreateRequest(url, SerializeableCookie.Convert(qInfo.m_cookie));
                    response = GlobalSettings.HttpGen.Instance().GetResponse(request);
                }
                catch (Exception e)
                {
                    Logger.WarnException("Getting responce with cookie failed too", e);
                    // Both attempts failed, so no preview.
                    return preview;
                }

            // чтение изображения
            try
            {
                // A null response from the second try throws here and is caught below, so the
                // method returns null.
                using (Stream stream = response.GetResponseStream())
                    preview = new Bitmap(stream);
            }
            catch (Exception e)
            {
                Logger.WarnException("Preview building failed", e);
            }
            return preview;
        }

    }
    #endregion
}

namespace ValriNo
{
    public static partial class DetectorHelper
    {
        /// <summary>
        /// Назначить протокол
        /// </summary>
        /// <param name="vInfo">Информация о видео</param>
        public static void AssingProtocol(SingleVideoInfo vInfo)
        {
            // Passing q.m_protocol by ref on a foreach variable compiles only because QualityInfo
            // is a reference type, so the tag lands on the link object in the list.
            foreach (QualityInfo q in vInfo.VideoLink)
            {
                AssingProtocol(ref q.m_protocol,q.m_url);
            }
        }
        public static void AssingProtocol(ref Protocol protocol, string p)
        {
            Match match = System.Text.RegularExpressions.Regex.Match(p, @"^http://");
            if (match.Success)
            {
                protocol = Protocol.HTTP;
            }
            else
            {
                match = System.Text.RegularExpressions.Regex.Match(p, @"^rtmp.?://");
                if (match.Success)
                {
                    protocol = Protocol.RTMP;
                }
            }
        }

        internal static DetectorHelper.DetectResult ProcessNormalDetect(QualityInfo info)
        {
            // isAlive starts true, so a link that is neither HTTP nor RTMP comes back alive
            // without any request.
            DetectResult ret = new DetectResult { isAlive = true, QualityInfo = info };
            //если протокол tcp
            if (info.m_protocol == Protocol.HTTP)
            {
                // Up to 10 attempts with timeouts of 1 s, 2 s, ... 10 s, stopping at the first
                // success.
                for (int i = 1; i <= 10; i++)
                {
                    // Reset before each try, so only the last attempt decides; a null response
                    // without an exception leaves it true, so ten of those still count as alive.
                    ret.isAlive = true;
                    if (SizeDetectRequestSucceded(info, ret, i))
                        break;
                }
            }
            //если протокол rtmp
            else if (info.m_protocol == Protocol.RTMP)
            {
                ProcessRTMPDetect(info, ret);
            }
            return ret;
        }

        private static Boolean SizeDetectRequestSucceded(QualityInfo info, DetectResult detectResult, int trial)
        {
            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(info.m_url, SerializeableCookie.Convert(info.m_cookie));
            // The timeout grows with the attempt number: trial 3 gives 3000 ms.
            request.Timeout = trial * 1000;
            // HEAD fetches headers only, which is enough for the length.
            request.Method = "HEAD";
            HttpWebResponse response = null;
            try
            {
                response = GlobalSettings.HttpGen.Instance().GetResponse(request);
            }
            catch (Exception)
            {
                // Swallowed so the caller can retry with a longer timeout.
                detectResult.isAlive = false;
            }

            if (detectResult.isAlive && response != null)
            {
                // HttpWebResponse reports -1 when the server sends no length, and that value is
                // stored as is.
                info.m_size = response.ContentLength;
                return true;
            }
            return false; 
        }

        
        /// <summary>
        /// Static, so it serializes RTMP and full checks process-wide; queued work items block here
        /// one after another.
        /// </summary>
        private static System.Object m_lock = new System.Object();

        
        /// <summary>
        /// Основные параметры
        /// </summary>
        /// <param name="info">Данные о размере экрана,количестве кадров в секунду, числе каналов и т.д</param>
        /// <param name="detectResult">Данные о размере экрана,количестве кадров в секунду, числе каналов и т.д</param>

        private static void ProcessRTMPDetect(QualityInfo info, DetectResult detectResult)
        {
            lock (m_lock)
            {
                // получение информации о видео
                RtmpProtocolStream stream = new RtmpProtocolStream(info);
                try
                {
                    try
                    {
                        // выделение памяти под буфер
                        byte[] buffer = new byte[1024];
                        // Keeps reading 1 KB chunks, 100 ms apart, until the stream reports
                        // progress; a read of 0 bytes throws into the catch and marks the link
                        // dead.
                        while (!stream.progressIsStarted)
                        {
                            if (stream.Read(buffer, 0, 1024) == 0)
                                throw new Exception();
                            Thread.Sleep(100);
                        }
                    }
                    catch
                    {
                        detectResult.isAlive = false;
                    }
                }
                finally
                {
                    // Closed on both paths before rtmpDumpOutput is parsed.
                    stream.Close();
                }
                if (!detectResult.isAlive)
                    return;
                // Every value below is scraped from this text; a key that does not match yields 0.
                string buff = stream.rtmpDumpOutput;

                info.m_video.Height = ExtractInt(buff, @"height.+?(\d+)");
                info.m_video.Width = ExtractInt(buff, @"width.+?(\d+)");

                //Определяем codecID для видео
                int videoCodecId = ExtractInt(buff, @"videocodecid.+?(\d+)");
                // Any other codec number leaves the existing CodecID untouched.
                if (videoCodecId == 2) info.m_video.CodecID = CodecID.FM_CODEC_ID_FLV1;
                else if (videoCodecId == 4) info.m_video.CodecID = CodecID.FM_CODEC_ID_VP6F;
                else if (videoCodecId == 7) info.m_video.CodecID = CodecID.FM_CODEC_ID_H264;
                
                //Определяем codecID для аудио
                int audioCodecId = ExtractInt(buff, @"audiocodecid.+?(\d+)");
                if (audioCodecId == 2) info.m_audio.CodecID = CodecID.FM_CODEC_ID_MP3;
                else if (audioCodecId == 10) info.m_audio.CodecID = CodecID.FM_CODEC_ID_AAC;

                // These patterns need a decimal point, so an integer value such as "500" does not
                // match and reads as 0.
                double videoBitrate = ExtractDouble(buff, @"videodatarate.+?(\d+?\.\d+)");
                double audioBitrate = ExtractDouble(buff, @"audiodatarate.+?(\d+?\.\d+)");
                double duration = ExtractDouble(buff, @"duration.+?(\d+?\.\d+)");

                //чем больше bitrate, тем больше размер
                double sizebyDuration = (videoBitrate + audioBitrate) / 8;

                // Example: rates 800.0 and 128.0 give 928 / 8 = 116, and with duration 60.0 the
                // size is 116 * 60 * 1024 = 7,127,040; a zero duration gives size 0.
                if (sizebyDuration > 0)
                {
                    info.m_size = (long)(sizebyDuration * duration * 1024);
                }

                info.m_video.FrameRate = ExtractDouble(buff, @"videoframerate.+?(\d+?\.\d+)");
                info.m_audio.Channels = ExtractInt(buff, @"audiochannels.+?(\d+)");
                // With no audiochannels value, "stereo TRUE" in the text means 2 channels;
                // otherwise 0 stays, and ProcessDetectResult later turns it into 2.
                if (info.m_audio.Channels == 0)
                {
                    Match match = Regex.Match(buff, @"stereo\s+TRUE");
                    info.m_audio.Channels = match.Success ? 2 : 0;
                }
                // A 0 here is later replaced by 44100 in ProcessDetectResult.
                info.m_audio.SampleRate = ExtractInt(buff, @"audiosamplerate.+?(\d+)");
            }
        }

        /// <summary>
        /// Without a match Groups[1] is an empty string, whose conversion throws; that, like an
        /// overflow, is swallowed and returns 0.
        /// </summary>
        private static Int32 ExtractInt(String output, String pattern)
        {
            Match match = Regex.Match(output, pattern);
            try
            {
                return Convert.ToInt32(match.Groups[1].ToString(), CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Same fallback as ExtractInt: no match or unparsable text gives 0.
        /// </summary>
        private static Double ExtractDouble(String output, String pattern)
        {
            Match match = Regex.Match(output, pattern);
            try
            {
                return Convert.ToDouble(match.Groups[1].ToString(), CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Full check: the first part of the video is downloaded into a temp file until
        /// MediaSourceFile can open it and report a width, then a preview frame is taken.
        /// </summary>
        internal static DetectResult ProcessFFMpegDetect(QualityInfo info, MediaSourceFile mSource)
        {
            lock (m_lock)
            {
                DetectResult ret = new DetectResult { QualityInfo = info, isAlive = true };
                string tempFile = null;

                // GetTempFileName creates an empty file, which is why FileMode.Open below
                // succeeds.
                try
                {
                    // узнать адрес временного файла
                    tempFile = Path.GetTempFileName();
                    // открытие потока для последующего чтения данных из него                 
                    using (Stream s = GetResponceStream(ret))
                    {
                        // создание нового потока
                        using (FileStream fs = new FileStream(tempFile, FileMode.Open, FileAccess.Write))
                        {
                            // The FileStream constructor used here allows FileShare.Read, so
                            // mSource can open the temp file while it is still held for writing.
                            bool open = false;
                            int rSize = 0;

                            //копировать начало видео во временный файл
                            while (!open && s.CanRead && fs.Position < 10 * 1024 * 1024)                                       
                            {
                                // Chunks of 20,480 bytes; the loop ends on a successful open, end
                                // of stream, or once the file reaches 10 MB.
                                var buffer = new byte[20 * 1024];
                                int size = s.Read(buffer, 0, buffer.Length);
                                // End of stream stops copying; the link stays alive even if no
                                // open succeeded.
                                if (size == 0)
                                    break;

                                fs.Write(buffer, 0, size);

                                // Open is first tried after the 7th chunk (140 KB ≥ 128 KB), then
                                // again after each later chunk until it succeeds.
                                rSize += size;

                                // проверим файл на валидность
                                if (rSize >= 128 * 1024)
                                {
                                    // открыть временный файл
                                    open = mSource.Open(tempFile) == 0;
                                    // A zero width or a failing preview resets open, so reading
                                    // continues and the next chunk retries.
                                    if (open)
                                    {
                                        //записать необходимую информацию
                                        ProcessOpen(mSource, ret);
                                        //наличие ширины видео сигнализирует об успешности
                                        if (ret.QualityInfo.m_video.Width == 0)
                                            open = false;
                                        try
                                        {
                                            // построить превью
                                            ProcessPreview(mSource, ret);
                                        }
                                        catch
                                        {
                                            open = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception from the request, the copy or mSource marks the link dead; the
                    // temp file is removed before returning.
                    ret.isAlive = false;
                    DeleteTempFile(tempFile);
                    return ret;
                }
                // Reached when copying stops, whether or not open succeeded; isAlive stays true in
                // both cases.
                mSource.Close();
                DeleteTempFile(tempFile);

                return ret;
            }
        }

        /// <summary>
        /// Null-safe; IO and access errors are swallowed, so an undeletable temp file stays behind
        /// without failing the check.
        /// </summary>
        private static void DeleteTempFile(string path)
        {
            try
            {
                if (path != null)
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        //обработка
        internal class DetectResult
        {
            /// <summary>
            /// Проверка подключения
            /// </summary>
            internal bool isAlive;
            /// <summary>
            /// Основные параметры
            /// </summary>
            internal QualityInfo QualityInfo;
            /// <summary>
            /// Copied into the video's duration by ProcessDetectResult only while that is still
            /// zero.
            /// </summary>
            internal long duration;
            /// <summary>
            /// Предпросмотр видео
            /// </summary>
            internal Bitmap preview;
        }

        /// <summary>
        /// Finds a frame with ThumbnailSearch, runs it through the resizer and turns the returned
        /// pixel array into a 24-bit Bitmap; any exception reaches ProcessFFMpegDetect, which
        /// treats it as a failed open.
        /// </summary>
        private static void ProcessPreview(MediaSourceFile mSource, DetectResult detectResult)
        {
            ThumbnailSearch searcher = new ThumbnailSearch();
            //создание экземпляра COM объекта CLSID_TransformResize
            TransformResize resizer = new TransformResize();
            //создание экземпляра COM объекта CLSID_TransformRotate
            TransformRotate rotater = new TransformRotate();
            //создание экземпляра COM объекта CLSID_TransformOrderedQueue
            TransformOrderedQueue ordered = new TransformOrderedQueue();
            ordered.Add(rotater);
            ordered.Add(resizer);
            

            searcher.SetSource(mSource);
            
            // The loop below polls Progress every 100 ms until it reads -1.
            searcher.Search();
            //ожидание завершения поиска кадра
            while (searcher.Progress != -1) Thread.Sleep(100);
            // чтение найденного кадра
            IMediaDataVideo origin = searcher.Read() as IMediaDataVideo;
            // The found frame is read before the searcher is closed.
            searcher.Close();
            //установка поля
            resizer.SetPadColor(0, 0, 0);
            resizer.SetCrop(100, 0, 0, 0, 0);
            resizer.PixelFormat = 3;
            // The resizer settings must be in place before PutData; the result is taken back with
            // GetData.
            resizer.PutData(origin);

            object resizedData = resizer.GetData() as IMediaDataVideo;
            // освобождение неуправляемых ресурсов
            Marshal.ReleaseComObject(origin);

            origin = resizedData as IMediaDataVideo;
            // шаг строки изображения
            int stride = origin[0];
            // GetSafeArray returns object, and the dynamic cast converts it at run time; anything
            // that is not a byte array throws a RuntimeBinderException.
            byte[] pixels = (byte[])(dynamic)origin.GetSafeArray();
            IntPtr bufferPtr = Marshal.AllocHGlobal(pixels.Length);
            try
            {
                // The wrapping Bitmap reads rows at origin[0]-byte intervals from this copy; GDI+
                // requires a stride that is a multiple of four.
                Marshal.Copy(pixels, 0, bufferPtr, pixels.Length);

                // Bitmap wraps bufferPtr without copying it, so the preview is a copy of it and the
                // memory is freed afterwards.
                using (var wrapped = new Bitmap(origin.Width, origin.Height, stride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, bufferPtr))
                {
                    detectResult.preview = new Bitmap(wrapped);
                }
            }
            finally
            {
                // Freed only after the copy above, on success or exception.
                Marshal.FreeHGlobal(bufferPtr);
            }

        }

        //открытие потока видео
        private static Stream GetResponceStream(DetectResult detectResult)
        {
            // Sends the link's cookies and extra headers, unlike the cookie-less first try in the
            // thumbnail download.
            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(detectResult.QualityInfo.m_url, SerializeableCookie.Convert(detectResult.QualityInfo.m_cookie));
            Misc.SetHeadersToWebRequest(request, detectResult.QualityInfo.GetHeaders());
            HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request) as HttpWebResponse;

            // Size is recorded before any data is read; -1 when no length is sent.
            detectResult.QualityInfo.m_size = response.ContentLength;
            // The caller's using block disposes this stream; a null from the as-cast throws here,
            // and ProcessFFMpegDetect catches that and marks the link dead.
            return response.GetResponseStream();
        }
    }
}
