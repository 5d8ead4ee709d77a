namespace Common.DravotoDialogs
{
    /// <summary>
    /// Shows the dialog through DravotoDialog.Show.
    /// </summary>
    public class DravotoDialogShower : IDravotoDialogShower
    {
        private readonly DravotoDialogButtonTextProvider _buttonTextProvider;

        public DravotoDialogShower()
        {
        }

        public DravotoDialogShower(DravotoDialogButtonTextProvider buttonTextProvider)
        {
            _buttonTextProvider = buttonTextProvider;
        }

        public DravotoDialogResult Show(string caption, string text)
        {
            return DravotoDialog.Show(caption, text);
        }

        public DravotoDialogResult Show(string caption, string text, DravotoDialogIcon icon)
        {
            return _buttonTextProvider == null
                ? DravotoDialog.Show(caption, text, icon)
                : DravotoDialog.Show(caption, text, icon, _buttonTextProvider);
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
