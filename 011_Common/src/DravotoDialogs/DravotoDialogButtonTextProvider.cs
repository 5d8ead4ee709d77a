namespace Common.DravotoDialogs
{
    /// <summary>
    /// The texts of the dialog's OK, Yes, Cancel and No buttons; by default the common ones.
    /// </summary>
    public class DravotoDialogButtonTextProvider
    {
        public DravotoDialogButtonTextProvider(string ok, string yes, string cancel, string no)
        {
            Ok = ok;
            Yes = yes;
            Cancel = cancel;
            No = no;
        }

        public static DravotoDialogButtonTextProvider Default => new DravotoDialogButtonTextProvider(QuavaLia.OK, QuavaLia.Yes, QuavaLia.Cancel, QuavaLia.No);

        public string Ok { get; }
        public string Yes { get; }
        public string Cancel { get; }
        public string No { get; }
    }
}
