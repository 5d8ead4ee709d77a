/*
 * Contract for tracking where a speed pack offer is placed, updated by three kinds of button
 * click.
 */
namespace Monetization.Packs
{
    public interface ISpeedPackOfferPlacementStateMachine
    {
        SpeedPackOfferPlacementStateMachine.Placement CurrentPlacement { get; }
        void HandleButtonOnConversionWindowClicked();
        void HandleButtonOnTrayOfferClicked();
        void HandleHelpMenuButtonClicked();
    }
}
