/*
 * Per-page element counts for menus. CalcBitrates uses the motion count to work out menu pages.
 */
namespace BDWriter
{
    class Const
    {
        public const int MOTION_MENU_ELEMENT_COUNT = 6;
        public const int TEXT_MENU_ELEMENT_COUNT = 8;
    }
}
