using System;
using Xamarin.Auth;
using MobileTime_vNext;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using MobileTime_vNext.Classes;

using Xamarin.Auth.Presenters;
using UIKit;
using Xamarin.Auth.iOS;

[assembly: ExportRenderer(typeof(MobileTime_vNext.Views.LoginView), typeof(MobileTime_vNext.iOS.Classes.ADFSLoginPageRenderer))]

namespace MobileTime_vNext.iOS.Classes
{
    //------------------------------------------------------------------------------
    // <date>10/30/2017 6:30:33 PM</date>                                              
    // <summary>
    //       Description for ADFSLoginPageRenderer
    // </summary>
    //------------------------------------------------------------------------------

    public class ADFSLoginPageRenderer : PageRenderer
    {
        //----------------------------------------------------------------------------------
        OAuth2AuthenticatorADFS auth;
        bool IsShown;
        //----------------------------------------------------------------------------------


        /*---------- Do the overrides here -------------------------*/
        //----------------------------------------------------------------------------------
        /// <summary>
        /// Start the Authentication
        /// </summary> 
        //----------------------------------------------------------------------------------
        public override void ViewDidAppear(bool animated)
        {
            //-------------------------------------
            base.ViewDidAppear(animated);
            // ViewDidAppear runs again whenever this view reappears, for example after the sign-in
            // browser is dismissed. Without this guard, handlers would be added twice and a second
            // login would start.
            if (IsShown)
            {
                return;
            }

            // Set before the presenter opens, so the next appearance of this view already sees it.
            IsShown = true;

            //-------------------------------------
            var login = new AppLogin();
            auth = new OAuth2AuthenticatorADFS(login.ClientId, login.Scope, new Uri(ClientLibrary.Current.User.UserEnvironment.APISettings.AuthURL), new Uri(login.RedirectUrl));
            AuthenticationState.Authenticator = auth;
            auth.Completed += OnAuthCompleted;
            auth.Error += Auth_Error;
            auth.BrowsingCompleted += Auth_BrowsingCompleted;

            //-------------------------------------
            var presenter = new OAuthLoginPresenter();

            //-------------------------------------
            presenter.Login(auth);
        }

        //----------------------------------------------------------------------------------
        private void Auth_BrowsingCompleted(object sender, EventArgs e)
        {

        }

        //----------------------------------------------------------------------------------
        private void Auth_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            ((Views.LoginView)Element).OnAuthenticationCompleted(false, null);
        }

        //----------------------------------------------------------------------------------
        async void OnAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            // Only handlers on an OAuth2AuthenticatorADFS sender are detached. Any other sender leaves them
            // attached.
            OAuth2AuthenticatorADFS authenticator = sender as OAuth2AuthenticatorADFS;

            if (authenticator != null)
            {
                // Detaching stops later events from the same authenticator from reaching this
                // renderer a second time, and drops the references it holds to this renderer.
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= Auth_Error;
                authenticator.BrowsingCompleted -= Auth_BrowsingCompleted;
            }

            // Both checks are needed: a completed event can report failure or carry no account,
            // and then no token is read.
            // The login page is the app's main page, not a modal, so nothing is popped: success
            // replaces the main page, failure tells the login page.
            if (e.IsAuthenticated == true && e.Account != null)
            {
                // The token is read from the account's "access_token" property. The lookup throws
                // if that key is absent.
                await App.Navigation(e.Account.Properties["access_token"]);
                return;
            }

            ((Views.LoginView)Element).OnAuthenticationCompleted(false, null);
        }
    }
}
