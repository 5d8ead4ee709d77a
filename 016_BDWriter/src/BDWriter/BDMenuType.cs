/*
 * Defines three menu kinds valued 0, 1 and 2; every later member is an alias for one of them.
 */
namespace BDWriter
{
    public enum BDMenuType
    {
        BD_MENU_MOTION,

        BD_MENU_TEXT,

        BD_MENU_NONE,

        /// <summary>
        /// Aliases share values, so Motion and AnimatedMenu compare equal and cannot be told apart.
        /// </summary>
        ScrollAllPages = BD_MENU_MOTION,
        ScrollOnePage = BD_MENU_TEXT,
        NoMenu = BD_MENU_NONE,
        Motion = BD_MENU_MOTION,
        Text = BD_MENU_TEXT,
        No = BD_MENU_NONE,
        motion = BD_MENU_MOTION,
        textself = BD_MENU_TEXT,
        textno = BD_MENU_NONE,
        AnimatedSlideSHow = BD_MENU_MOTION,
        StillIllustration = BD_MENU_TEXT,
        NONE = BD_MENU_NONE,
        bdmtScene = BD_MENU_MOTION,
        AnimatedMenu = BD_MENU_MOTION,
        Domestic = BD_MENU_TEXT
    }
}
