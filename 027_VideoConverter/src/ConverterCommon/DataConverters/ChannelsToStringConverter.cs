namespace ConverterCommon.DataConverters
{
    public static class ChannelsToStringConverter
    {
        public static string Convert(int channels)
        {
            switch (channels)
            {
                case 1:
                    return "Mono";
                case 2:
                    return "Stereo";
                default:
                    return channels + " ch";
            }
        }
    }
}
