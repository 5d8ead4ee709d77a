namespace Common.Services
{
    public interface IFileCountSurveyDetector
    {
        /// <summary>
        /// True when the user answered the survey that they convert many files.
        /// </summary>
        bool IsMultipleFilesSurveyDetect();
    }
}
