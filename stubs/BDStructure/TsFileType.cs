// Stand-in for TsRemux's BDStructure: the output kinds.
namespace BDStructure
{
    public enum TsFileType
    {
        ContentFileM2TS
    }
}
