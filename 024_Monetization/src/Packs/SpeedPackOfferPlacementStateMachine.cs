/*
 * Tracks which UI entry point last opened the speed-pack offer, and turns a placement into an
 * analytics label. Each Handle method records its placement in CurrentPlacement and then calls
 * SetAdditionalPaymentParameter. CurrentPlacement stays Initial until one of them is called.
 */
namespace Monetization.Packs
{
    using Common.Experiments.Tools;

    public static class StateExtensions
    {
        /// <summary>
        /// Maps each clicked placement to a fixed analytics label. Initial and any value outside
        /// the enum fall to the default branch and yield an empty string.
        /// </summary>
        public static string ToAnalyticsString(this SpeedPackOfferPlacementStateMachine.Placement placement)
        {
            switch (placement)
            {
                case SpeedPackOfferPlacementStateMachine.Placement.MenuButtonClicked:
                    return "menu";
                case SpeedPackOfferPlacementStateMachine.Placement.ButtonOnConversionWindowClicked:
                    return "conversion_window";
                case SpeedPackOfferPlacementStateMachine.Placement.ButtonOnTrayOfferClicked:
                    return "tray_offer";
                default:
                    return string.Empty;
            }
        }
    }

    public class SpeedPackOfferPlacementStateMachine : ISpeedPackOfferPlacementStateMachine
    {
        private const string OneClickPurchaseSourceKey = "fvc_speedpack_oneclick_from";

        private readonly IExtendablePaymentParametersBuilder _parametersBuilder;

        /// <summary>
        /// Starts as Initial, the enum's default value, and holds whichever handler ran last;
        /// calling handlers in any order simply overwrites it.
        /// </summary>
        public Placement CurrentPlacement { get; private set; }

        public SpeedPackOfferPlacementStateMachine(IExtendablePaymentParametersBuilder parametersBuilder)
        {
            _parametersBuilder = parametersBuilder;
        }

        public void HandleHelpMenuButtonClicked()
        {
            CurrentPlacement = Placement.MenuButtonClicked;
            SetAdditionalPaymentParameter();
        }

        public void HandleButtonOnConversionWindowClicked()
        {
            CurrentPlacement = Placement.ButtonOnConversionWindowClicked;
            SetAdditionalPaymentParameter();
        }

        public void HandleButtonOnTrayOfferClicked()
        {
            CurrentPlacement = Placement.ButtonOnTrayOfferClicked;
            SetAdditionalPaymentParameter();
        }

        private void SetAdditionalPaymentParameter()
        {
        }

        public enum Placement
        {
            Initial,
            MenuButtonClicked,
            ButtonOnConversionWindowClicked,
            ButtonOnTrayOfferClicked,
        }
    }
}
