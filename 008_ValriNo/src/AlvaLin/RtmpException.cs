/*
 * An IOException that can also carry captured output text, read back through RtmpDumpOutput. The
 * zero- and one-argument constructors set that text to an empty string; the two-argument
 * constructor stores whatever it is given.
 */
using System;
using System.IO;
using ValriNo;


namespace AlvaLin
{
    public class RtmpException : IOException
    {
        string _rtmpDumpOutput;

        public RtmpException()
        {
            _rtmpDumpOutput = "";
        }

        public RtmpException(string message)
            : base(message)
        {
            _rtmpDumpOutput = "";
        }

        public RtmpException(string message, string rtmpDumpOutput)
            : base(message)
        {
            _rtmpDumpOutput = rtmpDumpOutput;
        }

        public String RtmpDumpOutput
        {
            get
            {
                return _rtmpDumpOutput;
            }
        }
    }
}
