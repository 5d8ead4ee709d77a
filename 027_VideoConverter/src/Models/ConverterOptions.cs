using System.Collections.Generic;
using AlvaLin;

namespace VideoConverter.Models
{
    /// <summary>
    /// The program's own options beside ConverterCommon's Options: adult thumbnails, the proxy and the publishing accounts of each site.
    /// </summary>
    public class ConverterOptions
    {
        private static ConverterOptions _instance;

        private readonly Dictionary<SiteID, List<Account>> _accounts = new Dictionary<SiteID, List<Account>>();

        public static ConverterOptions Instance
        {
            get { return _instance ?? (_instance = new ConverterOptions()); }
        }

        public bool HideAdultThumbs { get; set; }

        public bool ProxyEnabled { get; set; }

        public Proxy Proxy { get; set; } = new Proxy(string.Empty, 0);

        /// <summary>
        /// The accounts kept for one site; the list is the store, callers add and replace in it.
        /// </summary>
        public List<Account> GetAccounts(SiteID site)
        {
            List<Account> accounts;
            if (!_accounts.TryGetValue(site, out accounts))
            {
                accounts = new List<Account>();
                _accounts.Add(site, accounts);
            }
            return accounts;
        }
    }
}
