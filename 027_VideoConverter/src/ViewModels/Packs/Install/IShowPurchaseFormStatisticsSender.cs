namespace VideoConverter.ViewModels.Packs.Install
{
    /// <summary>
    /// A starting view model that reports that its purchase form was shown.
    /// </summary>
    public interface IShowPurchaseFormStatisticsSender
    {
        void SendShowPurchaseFormStatistics();
    }
}
