/*
 * Holds one process-wide Xamarin.Auth OAuth2 authenticator in a static field.
 */
using Xamarin.Auth;

namespace MobileTime_vNext.Classes
{
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
