using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Forms;

namespace MobileTime_vNext.Classes
{
    /// <summary>
    /// The client library's settings and checks that the sign-in and job search read.
    /// </summary>
    public class ClientLibrary
    {
        public static ClientLibrary Current { get; } = new ClientLibrary();

        public bool True => true;
        public bool False => false;
        public bool ProcessPin { get; set; }
        public object LocationPermission { get; private set; } = false;
        public void SetLocationPermission(bool value) => LocationPermission = value;

        public ClientUser User { get; } = new ClientUser();

        public bool IsAuthenticated => !string.IsNullOrEmpty(App.AuthToken);
        public string Header => App.AuthHeader;

        public bool ValidateBoolean(object value) => value != null && Convert.ToBoolean(value);
        public string ValidateNullEmpty(object value) => value?.ToString() ?? "";
        public bool IsChecked(object value) => ValidateBoolean(value);
        public string[] GetStringArray(string values) => (values ?? "").Split(',');

        /// <summary>
        /// Whether the server can be reached to bring data in step.
        /// </summary>
        public bool DataSyncCheck() => Plugin.Connectivity.CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// True only when the app holds a secret key; nothing in this app sets one.
        /// </summary>
        public bool CheckKeyValidity() => Application.Current.Properties.ContainsKey("SecretKey");

        /// <summary>
        /// Builds the secret key for the API at link; IsBuild tells whether a key was there to build.
        /// </summary>
        public Task<SecretKeyBuild> BuildArrayElements(string link) => Task.FromResult(new SecretKeyBuild { IsBuild = CheckKeyValidity() });

        /// <summary>
        /// The user's fields, in the order UserDataAccess.IniFillObject lists them.
        /// </summary>
        public User ChangeArrayValueToList(string[] values) => new User { UserName = values[0], AuthToken = values[1], IxLocation = values[2] };
    }

    public class SecretKeyBuild
    {
        public bool IsBuild { get; set; }
    }

    public class ClientUser
    {
        public UserEnvironment UserEnvironment { get; } = new UserEnvironment();
        public UserItemList UserItemList { get; } = new UserItemList();
    }

    public class UserEnvironment
    {
        public ApiSettings APISettings { get; } = new ApiSettings();
        public FunctionSetting FunctionSetting { get; } = new FunctionSetting();
    }

    public class ApiSettings
    {
        public string AuthURL => App.VNEXTSTSSERVERPATH + "/adfs/oauth2/authorize";
        public string Link => App.VNEXTSERVERPATH;
        public string ApiVersion => "v1";
    }

    public class FunctionSetting
    {
        public GeneralSetting General { get; } = new GeneralSetting();
        public JobListFunction JobListFunction { get; } = new JobListFunction();
        public JobSetting Job { get; } = new JobSetting();
    }

    public class GeneralSetting
    {
        public bool DisableNativeAuthentication => false;
        public ClientFilter ClientFilter { get; } = new ClientFilter();
        public string SystemAlias => App.APPNAME;
        public string CompanyLogoURL { get; set; } = "";
        public ListValues ListValues { get; } = new ListValues();
    }

    /// <summary>
    /// The app's registration with the sign-in service.
    /// </summary>
    public class AppLogin
    {
        public string ClientId => App.APPGUID;
        public string EnvironmentId => App.APPNAME;
        public string Scope => "openid";
        public string RedirectUrl => App.VNEXTSTSSERVERPATH + "/adfs/oauth2/redirect";
    }

    /// <summary>
    /// Signs in through the sign-in service's page and keeps the session it gives.
    /// </summary>
    public class UserAuthenticator
    {
        public List<UserClaim> Claims { get; private set; } = new List<UserClaim>();

        public async Task<bool> Authenticate(string url, string clientId, string environmentId, string scope, Dictionary<string, string> data)
        {
            var auth = new OAuth2AuthenticatorADFS(clientId, scope, new Uri(url), new Uri(new AppLogin().RedirectUrl));
            AuthenticationState.Authenticator = auth;
            var completed = new TaskCompletionSource<AuthenticatorCompletedEventArgs>();
            auth.Completed += (sender, e) => completed.TrySetResult(e);
            auth.Error += (sender, e) => completed.TrySetResult(new AuthenticatorCompletedEventArgs(null));
            new OAuthLoginPresenter().Login(auth);
            var result = await completed.Task;
            if (!result.IsAuthenticated)
                return false;
            result.Account.Properties.TryGetValue("username", out string user);
            await App.Navigation(result.Account.Properties["access_token"], user);
            Claims = App.APPCLAIMS.Select(claim => new UserClaim { Type = claim.Key, Value = claim.Value }).ToList();
            return true;
        }
    }

    /// <summary>
    /// Fills the signed-in user from the API's Users resource and the claims.
    /// </summary>
    public class UserDataAccess
    {
        public async void InitialFill(User user, string url, string header)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", header);
                var reply = await client.GetAsync(url);
                if (reply.IsSuccessStatusCode)
                    JsonConvert.PopulateObject(await reply.Content.ReadAsStringAsync(), user);
            }
        }

        public string[] IniFillObject(string userName, List<UserClaim> claims, string location)
        {
            return new[] { string.IsNullOrEmpty(userName) ? App.UserName : userName, App.AuthToken, string.IsNullOrEmpty(location) ? App.USERLOCATION : location };
        }
    }
}
