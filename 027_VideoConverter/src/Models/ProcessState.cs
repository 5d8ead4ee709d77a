namespace VideoConverter.Models
{
    /// <summary>
    /// Values run 0 to 23 with no gaps, and the combined Downloading stages 2 to 4 come before the
    /// single-stage states they may lead to.
    /// </summary>
    public enum ProcessState
    {
        Null = 0,
        // только скачивание
        Downloading = 1,
        // скачивание + конвертирование
        DownloadingConverting = 2,
        // скачивание + заливка
        DownloadingUploading = 3,
        // скачивание + конвертирование + заливка
        DownloadingConvertingUploading = 4,
        // скачивание с ошибкой
        DownloadError = 5,
        /// <summary>
        /// Single-stage states 6 to 13 are grouped with their results, so a new stage needs new
        /// numbers appended at the end.
        /// </summary>
        Downloaded = 6,
        Converting = 7,
        // заливка
        Uploading = 8,
        // конвертирование + заливка
        ConvertingUploading = 9,
        Uploaded = 10,
        Converted = 11,
        ConvertError = 12,
        UploadError = 13,

        // стирание DVD
        ErasingDVD = 14,
        ErasedDVD = 15,
        EraseDVDError = 16,
        // запись DVD
        BurningDVD = 17,
        BurnedDVD = 18,
        BurnDVDError = 19,
        // создание доп. структуры DVD
        FinalizingDVD = 20,
        /// <summary>
        /// Cancelled, Cancelling and Paused sit after the DVD states and mirror the members with
        /// the same names in OperationState, but their numbers differ.
        /// </summary>
        Cancelled = 21,
        Cancelling = 22,
        Paused = 23,
    }
}
