namespace Common.Presets
{
    /// <summary>
    /// A frame rate as a time base: TimeDen frames per TimeNum seconds.
    /// </summary>
    public struct FrameRateStruct : System.IComparable<FrameRateStruct>
    {
        public FrameRateStruct(int timeNum, int timeDen)
        {
            TimeNum = timeNum;
            TimeDen = timeDen;
        }

        public int TimeNum { get; set; }

        public int TimeDen { get; set; }

        /// <summary>
        /// Frames per second; 0 for an empty time base.
        /// </summary>
        public double Quotient => TimeNum == 0 ? 0 : (double)TimeDen / TimeNum;

        public int CompareTo(FrameRateStruct other)
        {
            return Quotient.CompareTo(other.Quotient);
        }
    }
}
