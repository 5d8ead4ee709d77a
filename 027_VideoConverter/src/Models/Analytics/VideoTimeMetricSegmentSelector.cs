namespace VideoConverter.Models.Analytics
{
    /// <summary>
    /// The band of minutes a conversion's time falls in, as the payment parameters name it.
    /// </summary>
    public static class VideoTimeMetricSegmentSelector
    {
        private static readonly int[] Bounds = { 5, 15, 30, 60 };

        public static string GetSegmentByTime(int minutes)
        {
            int lower = 0;
            foreach (int bound in Bounds)
            {
                if (minutes < bound)
                    return lower + "-" + bound;
                lower = bound;
            }
            return lower + "+";
        }
    }
}
