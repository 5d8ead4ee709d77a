namespace Common.Tools.PaymentLinkExperiments
{
    /// <summary>
    /// Keeps the payment-link experiment variant the user got, one registry value per product.
    /// </summary>
    public class PaymentLinkExperimentsStorage
    {
        private readonly IRegedit _regedit;

        public PaymentLinkExperimentsStorage(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public bool Contains(string productName)
        {
            using (var session = _regedit.OpenReadonlySession())
            {
                return session.KeyExists(productName);
            }
        }

        public string GetExperimentValue(string productName)
        {
            return _regedit.GetValue(productName, string.Empty);
        }

        public void SaveExperiment(string productName, string variant)
        {
            _regedit.SetValue(productName, variant);
        }
    }
}
