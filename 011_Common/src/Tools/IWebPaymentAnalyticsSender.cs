using System;

namespace Common.Tools
{
    /// <summary>
    /// Hands the program's analytics to the payment site under a key the link carries.
    /// </summary>
    public interface IWebPaymentAnalyticsSender
    {
        void Send(Guid key);
    }
}
