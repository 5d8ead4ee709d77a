namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows a DravotoDialog, so callers can be handed another shower.
    /// </summary>
    public interface IDravotoDialogShower
    {
        DravotoDialogResult Show(string caption, string text);

        DravotoDialogResult Show(string caption, string text, DravotoDialogIcon icon);

        DravotoDialogResult Show(string caption, string text, DravotoDialogButton button);

        DravotoDialogResult Show(string caption, string text, DravotoDialogButton button, DravotoDialogIcon icon);
    }
}
