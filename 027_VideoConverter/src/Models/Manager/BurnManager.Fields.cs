using Common.DravotoDialogs;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Manager
{
    public partial class BurnManager
    {
        /// <summary>
        /// The share of the overall percent given to erasing before a burn.
        /// </summary>
        public const double EraseMaxProgress = 0.05;

        public enum CheckDiscResult
        {
            Empty,
            Erase,
            Cancel
        }

        protected DravotoBurner _burner;
        protected IDiscSettings _discSettings;
        protected IDravotoDialogShower _dialogShower;
        protected Common.DravotoDialog _dravotoDialog;
        protected double _finalizePercent;
    }
}
