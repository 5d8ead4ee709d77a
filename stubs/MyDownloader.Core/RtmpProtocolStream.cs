// Stand-in for the MyDownloader fork's RTMP stream: reads an rtmpdump process (Debian's rtmpdump) and keeps its report.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using AlvaLin;

namespace MyDownloader.Extension.Protocols
{
    public class RtmpProtocolStream : Stream
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();

        public RtmpProtocolStream(QualityInfo info)
        {
            var args = new StringBuilder("-V -r \"" + info.m_url + "\"");
            var c = info.m_rtmpConnectionInfo;
            if (!string.IsNullOrEmpty(c.app)) args.Append(" -a \"" + c.app + "\"");
            if (!string.IsNullOrEmpty(c.playpath)) args.Append(" -y \"" + c.playpath + "\"");
            if (!string.IsNullOrEmpty(c.pageUrl)) args.Append(" -p \"" + c.pageUrl + "\"");
            if (!string.IsNullOrEmpty(c.flashUrl)) args.Append(" -W \"" + c.flashUrl + "\"");
            if (c.additionalParam != null) args.Append(" " + string.Join(" ", c.additionalParam));
            try
            {
                _process = Process.Start(new ProcessStartInfo("rtmpdump", args.ToString())
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                });
                _process.ErrorDataReceived += (s, e) =>
                {
                    if (e.Data == null) return;
                    lock (_output) _output.AppendLine(e.Data);
                    if (e.Data.Contains("kB /") || e.Data.Contains("sec ("))
                        progressIsStarted = true;
                };
                _process.BeginErrorReadLine();
            }
            catch (Exception)
            {
                _process = null;
            }
        }

        public volatile bool progressIsStarted;

        public string rtmpDumpOutput
        {
            get { lock (_output) return _output.ToString(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _process == null ? 0 : _process.StandardOutput.BaseStream.Read(buffer, offset, count);
        }

        public override void Close()
        {
            if (_process != null && !_process.HasExited)
                _process.Kill();
            base.Close();
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
