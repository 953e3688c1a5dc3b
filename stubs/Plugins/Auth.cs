// Stands in for the Xamarin.Auth package (namespaces Xamarin.Auth and Xamarin.Auth.Presenters):
// only the members the app calls. OAuthLoginPresenter stands in for the sign-in browser: a plain
// Xamarin.Forms page (User, Password, "Sign in") that POSTs username, password and client_id to the
// authenticator's authorize URL; a 200 JSON reply with "access_token" completes the authenticator
// with an Account holding the reply's fields, anything else completes it not authenticated.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(Exception exception) { Exception = exception; Message = exception.Message; }
        public string Message { get; }
        public Exception Exception { get; }
    }

    public abstract class Authenticator
    {
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;
        public event EventHandler BrowsingCompleted;

        protected void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        protected void OnFailed() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        internal void OnError(Exception exception) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(exception));
        internal void OnBrowsingCompleted() => BrowsingCompleted?.Invoke(this, EventArgs.Empty);
    }

    public class OAuth2Authenticator : Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
        }

        internal string ClientId { get; }
        internal string Scope { get; }
        internal Uri AuthorizeUrl { get; }
        internal Uri RedirectUrl { get; }

        public virtual void OnPageLoading(Uri url) { }

        public virtual void OnPageLoaded(Uri url) { }

        /// <summary>The sign-in browser reached the redirect address: an access_token in the fragment completes the sign-in, anything else fails it.</summary>
        protected virtual void OnRedirectPageLoaded(Uri url, IDictionary<string, string> query, IDictionary<string, string> fragment)
        {
            if (fragment.ContainsKey("access_token"))
                OnRetrievedAccountProperties(fragment);
            else
                OnFailed();
        }

        public virtual void OnRetrievedAccountProperties(IDictionary<string, string> accountProperties)
        {
            OnSucceeded(new Account(accountProperties));
        }

        internal void RedirectPageLoaded(IDictionary<string, string> fragment)
        {
            // The query passed on is always empty, and the address is the configured redirect
            // address, whereas Xamarin.Auth parses both from the URL the browser actually loaded.
            OnRedirectPageLoaded(RedirectUrl, new Dictionary<string, string>(), fragment);
        }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        static readonly HttpClient http = new HttpClient();

        public void Login(Authenticator authenticator)
        {
            // Only an OAuth2Authenticator works here: any other Authenticator, which the
            // Xamarin.Auth presenter also accepts, throws InvalidCastException at this cast.
            var auth = (OAuth2Authenticator)authenticator;
            var user = new Entry { Placeholder = "User" };
            var password = new Entry { Placeholder = "Password", IsPassword = true };
            var signIn = new Button { Text = "Sign in" };
            var page = new ContentPage
            {
                Title = "Sign in",
                Content = new StackLayout { Children = { user, password, signIn } }
            };
            signIn.Clicked += async (s, e) =>
            {
                // Unlike the Xamarin.Auth presenter, which only shows a browser, this marks the
                // request as pending work on the phone's UI context, so waiting for the phone to
                // go idle also waits for the sign-in reply.
                SynchronizationContext.Current?.OperationStarted();
                signIn.IsEnabled = false;
                IDictionary<string, string> fragment = new Dictionary<string, string> { ["error"] = "access_denied" };
                Exception error = null;
                try
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["username"] = user.Text ?? "",
                        ["password"] = password.Text ?? "",
                        ["client_id"] = auth.ClientId ?? ""
                    });
                    var reply = await http.PostAsync(auth.AuthorizeUrl, form);
                    var body = await reply.Content.ReadAsStringAsync();
                    if (reply.IsSuccessStatusCode && JObject.Parse(body)["access_token"] != null)
                    {
                        fragment = new Dictionary<string, string>();
                        foreach (var field in JObject.Parse(body).Properties())
                            fragment[field.Name] = (string)field.Value;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                await Application.Current.MainPage.Navigation.PopModalAsync();
                auth.OnBrowsingCompleted();
                if (error != null)
                    auth.OnError(error);
                auth.RedirectPageLoaded(fragment);
            };
            Device.BeginInvokeOnMainThread(async () =>
            {
                auth.OnPageLoading(auth.AuthorizeUrl);
                await Application.Current.MainPage.Navigation.PushModalAsync(page);
                // The app's sign-in now waits on the user, not on work: Sign in starts it again.
                SynchronizationContext.Current?.OperationCompleted();
                auth.OnPageLoaded(auth.AuthorizeUrl);
            });
        }
    }
}
