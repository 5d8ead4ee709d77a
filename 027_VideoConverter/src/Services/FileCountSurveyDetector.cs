using Common.Services;

namespace VideoConverter.Services
{
    /// <summary>
    /// The file-count survey's answer that the user converts many files: the survey is not in the tree, so no answer says so.
    /// </summary>
    public class FileCountSurveyDetector : IFileCountSurveyDetector, IDetector
    {
        public bool IsMultipleFilesSurveyDetect()
        {
            return false;
        }

        public bool Detect()
        {
            return IsMultipleFilesSurveyDetect();
        }
    }
}
