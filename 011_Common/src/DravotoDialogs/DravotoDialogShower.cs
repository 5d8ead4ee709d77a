namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows the dialog through DravotoDialog.Show.
    /// </summary>
    public class DravotoDialogShower : IDravotoDialogShower
    {
        public DravotoDialogResult Show(string caption, string text)
        {
            return DravotoDialog.Show(caption, text);
        }

        public DravotoDialogResult Show(string caption, string text, DravotoDialogIcon icon)
        {
            return DravotoDialog.Show(caption, text, icon);
        }

        public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button)
        {
            return DravotoDialog.Show(caption, text, button);
        }

        public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button, DravotoDialogIcon icon)
        {
            return DravotoDialog.Show(caption, text, button, icon);
        }
    }
}
