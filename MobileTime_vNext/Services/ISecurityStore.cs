/*
 * Declares getting a token from a user name and password, blocking or async. It also keeps
 * credentials per provider as string key-value pairs.
 */
namespace MobileTime_vNext.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System;

    public interface ISecurityStore
    {
        string GetToken(string UserName, string Password);
        System.Threading.Tasks.Task<string> GetTokenAsync(string UserName, string Password);

        /*
         * The following methods are used for secure storage
         */
        int SaveCredentials(string UserName, string ProviderName, IDictionary<string, string> Data);
        /// <summary>
        /// Returns an int, as the other credential writes do; its meaning is not set here.
        /// </summary>
        int AddOrUpdateCredential(string UserName, string ProviderName, string key, string value);
        int ClearCredentials(string ProviderName);
        IDictionary<string, string> GetCredentials(string ProviderName);
        /// <summary>
        /// The result is a nullable DateTime, so it may carry no time.
        /// </summary>
        System.Threading.Tasks.Task<Nullable<DateTime>> GetPunchinTimeResultAsync(string AuthToken);
    }
}
