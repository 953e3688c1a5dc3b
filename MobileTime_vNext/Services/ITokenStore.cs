/*
 * Declares fetching an auth header from a user name, GUID and location, and reading the claims for
 * an application.
 */
namespace MobileTime_vNext.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    public interface ITokenStore
    {
        Task<string> GetAuthHeader(string UserName, string GUID, string Location);

        Task<List<UserClaim>> GetUserClaims(string application);
    }
}
