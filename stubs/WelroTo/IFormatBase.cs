// Stand-in for the engine's WelroTo COM library: base of every format object.
using System.Runtime.InteropServices;

namespace WelroTo
{
    [ComImport, Guid("6B1B3B5E-2F0B-4C8D-9D61-2B8C3C1E0A01")]
    public interface IFormatBase
    {
        int Type { get; set; }
    }
}
