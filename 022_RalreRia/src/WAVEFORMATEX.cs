/*
 * Builds a format header from the rate, the bits and the channels. For 44100, 16 and 2,
 * nBlockAlign is 2*(16/8)=4 and nAvgBytesPerSec is 176400.
 */
namespace RalreRia
{
    public struct WAVEFORMATEX
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;
        public WAVEFORMATEX(int srate, short bits, short ch)
        {
            wFormatTag = 1;
            nChannels = ch;
            nSamplesPerSec = srate;
            wBitsPerSample = bits;
            cbSize = 0;
            nBlockAlign = (short)(ch * (bits / 8));
            nAvgBytesPerSec = nSamplesPerSec * nBlockAlign;
        }
    }
}
