using System.Collections.Generic;
using System.ComponentModel;
using ConverterCommon.Models.ConvertSettings;
using FMiTunesLib;

namespace VideoConverter.Models.Manager
{
    public partial class ConvertMP4Manager
    {
        public List<string> FilesToiTunes;
        private BackgroundWorker _exportToiTunesWorker;
        public iTunesProcessor ITunesProc;
        public string ExportToiTunesErrorMsg = "";

        public FormatMP4Settings ConvertMP4Settings { get; private set; }
    }
}
