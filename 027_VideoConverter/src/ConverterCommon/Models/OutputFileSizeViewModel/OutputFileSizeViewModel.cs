using System;
using ConverterCommon.Models.ConvertSettings;

namespace ConverterCommon.Models.OutputFileSizeViewModel
{
    /// <summary>
    /// The output size of a format dialog: the size the preset gives (SizeCollectionIndex 0) or a limit the user
    /// sets (1), which scales the video bitrate through FormatSettings.CorrectnessFileSizeFactor.
    /// </summary>
    public class OutputFileSizeViewModel
    {
        private const long BytesInMByte = 1024 * 1024;

        private readonly Func<OutputPropertiesCalc> _calc;
        private long _autoSizeInMBytes;

        public OutputFileSizeViewModel(Func<OutputPropertiesCalc> calc)
        {
            _calc = calc;
        }

        public int SizeCollectionIndex { get; set; }

        public long EditedSizeInMBytes { get; set; }

        public long SizeInMBytes { get; private set; }

        /// <summary>
        /// A limit can only make the output smaller than the preset's own size.
        /// </summary>
        public long MaxSizeInMBytes
        {
            get { return Math.Max(1, _autoSizeInMBytes); }
        }

        public long MinSizeInMBytes
        {
            get { return 1; }
        }

        public string OutputFileSize
        {
            get { return Math.Max(1, SizeInMBytes) + " Mb"; }
        }

        public bool LimitSizeRed
        {
            get { return SizeCollectionIndex == 1 && (EditedSizeInMBytes < MinSizeInMBytes || EditedSizeInMBytes > MaxSizeInMBytes); }
        }

        /// <summary>
        /// Takes the sizes of the last calculation.
        /// </summary>
        public void UpdateValues()
        {
            _autoSizeInMBytes = (_calc().AutoSizeInBytes + BytesInMByte - 1) / BytesInMByte;
            SizeInMBytes = (_calc().SizeInBytes + BytesInMByte - 1) / BytesInMByte;
            if (EditedSizeInMBytes == 0)
                EditedSizeInMBytes = SizeInMBytes;
        }

        /// <summary>
        /// Applies the chosen size: the edited limit, kept within Min and Max, or the preset's own size; the outputs are
        /// calculated again with it.
        /// </summary>
        public void OkLimitFileSize()
        {
            if (SizeCollectionIndex == 1)
            {
                EditedSizeInMBytes = Math.Min(MaxSizeInMBytes, Math.Max(MinSizeInMBytes, EditedSizeInMBytes));
                FormatSettings.CorrectnessFileSizeFactor = (double)EditedSizeInMBytes / MaxSizeInMBytes;
            }
            else
            {
                FormatSettings.CorrectnessFileSizeFactor = 1;
            }
            bool fileSizeWasChanged = false;
            _calc().CalculateProperties(true, ref fileSizeWasChanged);
            UpdateValues();
        }
    }
}
