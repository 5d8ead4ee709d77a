namespace VideoConverter.Services.EmailGathering
{
    public interface IEmailGatheringService
    {
        void SendEmail(string email, string userId, bool allowToSendInfo, string country, string source);
    }
}
