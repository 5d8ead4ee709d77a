using System.Runtime.InteropServices;

namespace WelroTo {
    /// <summary>
    /// COM interface matched by GUID, so GUID must stay unchanged.
    /// </summary>
    [ComImport, Guid("0E6A82FB-E403-482F-9793-14E96FBEF369")]
    public interface IFormatCodecBase : IFormatBase {
        int IsUseExtraData { [DispId(105)] get; [DispId(105)] [param: In] set; }
        /// <summary>
        /// Returned as a VARIANT, unmarshaled into a managed object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(106)]
        object GetExtraData();
    }
}
