namespace BDWriter
{
    public enum BDMenuType
    {
        /// <summary>
        /// Implicit values run 0 to 2; reordering changes what a stored or passed number means.
        /// </summary>
        BD_MENU_MOTION,

        BD_MENU_TEXT,

        BD_MENU_NONE
    }
}
