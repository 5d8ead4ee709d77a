using System.Drawing;

namespace Common.Properties
{
    /// <summary>
    /// Images of the assembly, read from its embedded resources.
    /// </summary>
    internal class Resources
    {
        private static Bitmap _line1;

        /// <summary>
        /// The insertion line drawn while dragging list items.
        /// </summary>
        internal static Bitmap line_1
        {
            get
            {
                if (_line1 == null)
                    _line1 = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Common.Properties.line_1.png"));
                return _line1;
            }
        }
    }
}
