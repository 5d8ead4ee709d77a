/*
 * Maps an AnaylticsParameterFFMPEG value to its analytics string: New becomes "new", and every
 * other value, Old included, becomes "old".
 */
namespace Analytics.Events.FVC
{
    public static class AnaylticsParameterFFMPEGExtension
    {
        public static string ToAnalyticString(this AnaylticsParameterFFMPEG ffmpegParamteter)
        {
            switch(ffmpegParamteter) {
                case AnaylticsParameterFFMPEG.New:
                    return "new";

                default:
                    return "old";
            }
        }
    }
}
