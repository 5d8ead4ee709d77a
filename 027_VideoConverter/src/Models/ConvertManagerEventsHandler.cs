using ConverterCommon.Models.Manager;
using VideoConverter.Models.Manager;
using VideoConverter.Services;

namespace VideoConverter.Models
{
    public partial class ConvertManagerEventsHandler
    {
        private readonly IConversionStartedHandler _conversionStartedHandler;

        public ConvertManagerEventsHandler(ProcessManagerBase manager, IConversionStartedHandler conversionStartedHandler)
        {
            _manager = manager;
            _conversionStartedHandler = conversionStartedHandler;
        }

        public void Subscribe()
        {
            SubscribeTo(_manager);
        }

        /// <summary>
        /// Upload managers get no handler, so conversion-started handlers never fire for uploads.
        /// </summary>
        private void SubscribeTo(ProcessManagerBase manager)
        {
            _manager = manager;
            if (_manager is UploadManager)
                return;

            // Subscribing twice adds the handler twice, so each conversion start would then be
            // reported twice.
            _manager.ConversionStartedEvent += HandleConversionStartedEvent;
        }

        private void HandleConversionStartedEvent()
        {
            _conversionStartedHandler.HandleConversionStarted();
        }
    }
}
