namespace VideoConverter
{
    /// <summary>
    /// Routes window open/close and command-start notifications from static events into the
    /// analytics sink.
    /// </summary>
    internal class TrackerApplication
    {
        #region Fields

        private static Analytics.IAnalytics _analytics;

        #endregion

        #region Static Methods

        /// <summary>
        /// Must run before any window loads or command runs, since the handlers use _analytics
        /// without a null check. Each call adds another set of handlers, so calling it twice
        /// reports every event twice.
        /// </summary>
        public static void Init(Analytics.IAnalytics analytics)
        {
            _analytics = analytics;

            Dravoto.CustomControls.NonRectWindow.WindowLoadedEvent += (o, e) => OpenWindow(o.ToString());
            Dravoto.CustomControls.NonRectWindow.WindowClosedEvent += (o, e) => CloseWindow(o.ToString());
            Common.Commands.DelegateCommand.CommandExecutionStarted +=
                (o, e) => TrackCommandExecution(e.CommandName);
            // Two distinct DelegateCommand types raise this event; both are hooked so commands
            // from either are tracked.
            Commands.DelegateCommand.CommandExecutionStarted += (o, e) => TrackCommandExecution(e.CommandName);
        }

        private static void TrackCommandExecution(string commandName)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.CommandExecutionStartedEvent(commandName));
        }

        private static void OpenWindow(string windowName)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.OpenWindowEvent(windowName));
        }

        private static void CloseWindow(string windowName)
        {
            _analytics.HandleEvent(new Analytics.Events.FVC.CloseWindowEvent(windowName));
        }

        #endregion
    }
}
