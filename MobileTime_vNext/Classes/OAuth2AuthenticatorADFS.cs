/*
 * Subclasses the Xamarin.Auth OAuth2 authenticator without changing its behaviour: the constructor
 * hands the client id, scope, authorize URL and redirect URL to the base, and the four overrides
 * only forward their arguments to the base implementation. The OAuth flow therefore runs exactly
 * as the base class defines it.
 */
using System;
using System.Collections.Generic;
using MobileTime_vNext.ViewModels;
using Xamarin.Auth;

namespace MobileTime_vNext.Classes
{
    public class OAuth2AuthenticatorADFS : OAuth2Authenticator
    {
        public OAuth2AuthenticatorADFS(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
            : base(clientId, scope, authorizeUrl, redirectUrl)
        {
        }

        public override void OnPageLoading(Uri url)
        {
            base.OnPageLoading(url);
        }

        protected override void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            base.OnRedirectPageLoaded(url, query, fragment);
        }

        public override void OnRetrievedAccountProperties(IDictionary<string, string> accountProperties)
        {
            base.OnRetrievedAccountProperties(accountProperties);
        }

        public override void OnPageLoaded(Uri url)
        {
            base.OnPageLoaded(url);
        }
    }
}
