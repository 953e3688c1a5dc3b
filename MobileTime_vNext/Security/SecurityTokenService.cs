/*
 * Declares a token service type whose only member is an empty public constructor.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace MobileTime_vNext.Security
{
    public class SecurityTokenService
    {
        public SecurityTokenService() { }
    }
}
