using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Common.Models;
using Common.Tools;
using Monetization.Services;
using VideoConverter.Commands;
using VideoConverter.ViewModels.SuperSpeedPack;

// the conversion window's view model is internal; the tests drive it
[assembly: InternalsVisibleTo("VideoConverter.Tests")]

namespace VideoConverter.ViewModels.ProgressViewModels
{
    sealed partial class ConversionSuperSpeedPackProgressViewModel
    {
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        private readonly CultureInfo _currentCulture;
        private readonly IPresenter _slowSpeedAttentionPopupPresenter;
        private readonly ISlowSpeedAttentionPopupVisibilityProvider _slowSpeedAttentionPopupVisibilityProvider;
        private DelegateCommand _installSuperSpeedPackCommand;
        private DelegateCommand _windowDeactivatedCommand;
        private DelegateCommand _windowActivatedCommand;
        private DelegateCommand _windowLoadedCommand;
        private SuperSpeedPackProgressViewModel _superSpeedPackProgressViewModel;
        private string _estimation;
        private TimeSpan _estimationTimeSpan;
        private bool _conversionFailed;
    }
}
