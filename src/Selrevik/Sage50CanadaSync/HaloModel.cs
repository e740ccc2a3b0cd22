/*
 * Data holders for the service-desk connection: Program.CreateForm fills a HaloInstance's URL,
 * client ID and secret from the settings and stores it in Utility.haloInstance, where it may also
 * carry an OAuthToken. The other types hold a token-or-error result, an error description and a
 * name.
 */
using System;

namespace HaloAccountsIntegrator.Model
{
    /// <summary>
    /// The service-desk instance to talk to, and the token last had for it.
    /// </summary>
    public class HaloInstance
    {
        public string instanceUrl { get; set; }
        public string clientID { get; set; }
        public string secret { get; set; }
        public OAuthToken haloToken { get; set; }
    }

    public class OAuthToken
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public DateTime expiry_date { get; set; }
    }

    public class OAuthTokenResult
    {
        public OAuthToken token { get; set; }
        public string error { get; set; }
    }

    public class OAuthTokenError
    {
        public string errorDescription { get; set; }
    }

    public class InstanceInfo
    {
        public string name { get; set; }
    }

    public interface IHaloClient
    {
    }
}
