namespace Common.Tools
{
    /// <summary>
    /// The licence server's answer about one key.
    /// </summary>
    public class KeyValidationResult
    {
        public KeyValidationResult()
        {
        }

        public KeyValidationResult(bool isKeyValid, bool isKeyBlackListed, string key, bool isKeyActivatedOnOtherPc, bool isMail, bool isKeyExpired)
        {
            IsKeyValid = isKeyValid;
            IsKeyBlackListed = isKeyBlackListed;
            Key = key;
            IsKeyActivatedOnOtherPc = isKeyActivatedOnOtherPc;
            IsMail = isMail;
            IsKeyExpired = isKeyExpired;
        }

        public string Key { get; set; }

        public bool IsKeyValid { get; set; }

        public bool IsKeyExpired { get; set; }

        public bool IsKeyBlackListed { get; set; }

        public bool IsKeyActivatedOnOtherPc { get; set; }

        public bool IsKeyActivatedOnThisPc { get; set; }

        /// <summary>
        /// The text entered is an e-mail address rather than a key.
        /// </summary>
        public bool IsMail { get; set; }

        public bool CanReactivate { get; set; }

        public bool CanAcceptKey => IsKeyValid && !IsKeyExpired && !IsKeyBlackListed && !IsKeyActivatedOnOtherPc && !IsMail;
    }
}
