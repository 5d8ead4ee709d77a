using System;

namespace ConverterCommon.Models.ConversionEstimation
{
    public interface IConversionTimeEstimator
    {
        void StartEstimation();

        void PauseEstimation();

        void ResumeEstimation();

        TimeSpan GetEstimation(DateTime startTime, double progress);
    }
}
