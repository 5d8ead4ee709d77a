using Feedback.Services;
using VideoConverter.Services;
using ConverterCommon.Models;

namespace VideoConverter.Models
{
    public partial class FeedbackDisplayCondition : IDisplayCondition, IConversionStartedHandler
    {
        private readonly IFeedbackConfigProvider _configProvider;
        private bool _isSuccessfullConvertionDetected;
        public FeedbackDisplayCondition(IFirstLaunchAfterUpdateDetector firstLaunchAfterUpdateDetector, IOptions options, IFeedbackConfigProvider configProvider)
        {
            _options = options;
            _configProvider = configProvider;
            // After an update the shown counter is reset, so feedback can be asked for once per
            // version.
            if(firstLaunchAfterUpdateDetector.IsFirstLaunchAfterUpdate())
            {
                _options.FeedbackAlreadyShownTimes = 0;
            }
        }
        public bool IsNeedToShow()
        {
            // Shows only if feedback was never shown since the reset, is enabled in config, and a
            // conversion has started in this session.
            return _options.FeedbackAlreadyShownTimes == 0 && _configProvider.IsFeedbackEnabled && _isSuccessfullConvertionDetected;
        }

        /// <summary>
        /// The flag is set on conversion start, not on completion, despite its name.
        /// </summary>
        public void HandleConversionStarted()
        {
            _isSuccessfullConvertionDetected = true;
        }
    }
}
