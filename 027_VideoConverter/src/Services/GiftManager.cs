/*
 * Talks to an activation service for gift licences. CheckIn sends a request for this GUID and
 * ignores the reply. GetGift fetches a licence key, installs it through the key setter, and then
 * rewrites the stored watermark variant. The service host is picked on each request from the
 * current environment, production or staging.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces;
using Common.Tools;
using ConverterCommon.Tools.Experiment.SubtitleWatermark;
using VideoConverter.Services.LicenseKeySetters;

namespace VideoConverter.Services
{
    public class GiftManager
    {
        private readonly IWebClient _webClient;
        private readonly string _guid;
        private readonly LicenseKeySetter _keySetter;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IRegedit _regedit;
        private const string SubtitleWatermarkRegeditValueName = "watermark";
        private readonly string _productionDomainName = "activation.vendor.example";
        private readonly string _stagingDomainName = "staging-activation.vendor.example";

        private string DomainName => _environmentProvider.GetEnvironment() == ApplicationEnvironment.Production ? _productionDomainName : _stagingDomainName;

        public GiftManager(IWebClient webClient, string guid, LicenseKeySetter keySetter, IEnvironmentProvider environmentProvider, IRegedit regedit)
        {
            _webClient = webClient;
            _guid = guid;
            _keySetter = keySetter;
            _environmentProvider = environmentProvider;
            _regedit = regedit;
        }

        public void CheckIn()
        {
            string result = $"http://{DomainName}/GetGift/check_access.php?guid={_guid}";
            _webClient.GetString(new Uri(result));
        }

        public void GetGift()
        {
            string result = $"http://{DomainName}/GetGift/webPack.php?guid={_guid}";            
            // The key is installed before the registry is touched, so if the request throws, the
            // watermark value is left as it was.
            ActivateKey(_webClient.GetString(new Uri(result)));

            using (var session = _regedit.OpenSession())
            {
                var variantsFromGift = new List<string>
                {
                    SubtitleWatermarkVariants.CenterThree.ToString(),
                    SubtitleWatermarkVariants.DiagonalTwo.ToString(),
                    SubtitleWatermarkVariants.BlinkCenterThree.ToString()
                };

                // A missing value reads as empty, which matches no listed variant and leaves the
                // registry unchanged.
                var variant = session.GetValue(SubtitleWatermarkRegeditValueName, string.Empty);

                // Example: a stored DiagonalTwo becomes CornerTwo, while NoWatermark or CornerTwo
                // stays as it is.
                if(variantsFromGift.Contains(variant))
                    session.SetValue(SubtitleWatermarkRegeditValueName, SubtitleWatermarkVariants.CornerTwo.ToString());
            }
        }

        private void ActivateKey(string key)
        {
            _keySetter.SetLicenseKey(key);
        }

    }
}
