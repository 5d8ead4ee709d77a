namespace Common
{
    /// <summary>
    /// The programs the about window and the how-to menu are shown for.
    /// </summary>
    public enum DravotoAboutProgram
    {
        MiroVia
    }
}
