namespace AlvaLin
{
    /// <summary>
    /// A zero-initialised value reads as FM_SAMPLE_FMT_U8, not NONE, and FM_SAMPLE_FMT_NB is 5.
    /// </summary>
    public enum SampleFormat
    {
        FM_SAMPLE_FMT_NONE = -1,
        FM_SAMPLE_FMT_U8,          ///< unsigned 8 bits
        FM_SAMPLE_FMT_S16,         ///< signed 16 bits
        FM_SAMPLE_FMT_S32,         ///< signed 32 bits
        FM_SAMPLE_FMT_FLT,         ///< float
        FM_SAMPLE_FMT_DBL,         ///< double
        FM_SAMPLE_FMT_NB           ///< Number of sample formats. DO NOT USE if linking dynamically
    };
}
