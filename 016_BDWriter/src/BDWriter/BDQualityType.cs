namespace BDWriter
{
    public enum BDQualityType
    {
        BD_GREEN,

        BD_YELLOW,

        BD_RED,

        BD_BLACK,

        /// <summary>
        /// Set apart from the 0 to 3 levels so new levels can be added before it without changing
        /// its value.
        /// </summary>
        BD_UNKNOWN = 100,
    }
}
