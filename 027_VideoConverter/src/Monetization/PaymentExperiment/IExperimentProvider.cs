namespace VideoConverter.Monetization.PaymentExperiment
{
    public interface IExperimentProvider
    {
        PaymentExperiment ProvideExperiment(string productName, string paymentButton, double paymentAmount, string country, string referrer, string experimentValue);
    }
}
