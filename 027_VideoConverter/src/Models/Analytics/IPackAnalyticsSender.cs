namespace VideoConverter.Models.Analytics
{
    public interface IPackAnalyticsSender
    {
        void SendShowPurchaseForm();

        void SendPayPalChoice();

        void SendCardChoice();
    }
}
