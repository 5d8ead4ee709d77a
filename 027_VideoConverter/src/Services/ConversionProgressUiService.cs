using System;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;

namespace VideoConverter.Services
{
    /// <summary>
    /// Opens the progress window of a dialog's job: the program gives the window's view model for the dialog's manager
    /// (ConversionSuperSpeedPackProgressViewModel), which the navigator shows.
    /// </summary>
    public class ConversionProgressUiService : IConversionProgressUiService
    {
        private readonly Func<ProgressViewModel> _createProgressViewModel;

        public ConversionProgressUiService(Func<ProgressViewModel> createProgressViewModel)
        {
            _createProgressViewModel = createProgressViewModel;
        }

        public void ShowProgress()
        {
            _createProgressViewModel().ShowProgress();
        }
    }
}
