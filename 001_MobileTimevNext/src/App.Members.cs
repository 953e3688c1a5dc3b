using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Data;
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using MobileTime_vNext.ViewModels;
using MobileTime_vNext.Views;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Xamarin.Forms;

namespace MobileTime_vNext
{
    public partial class App
    {
        private static AppDatabase _Database;

        /// <summary>
        /// The form-post time service; names are appended to it.
        /// </summary>
        public static string MobileTimeSvc => OLDSERVERPATH + "/MobileTimeSvc/";

        /// <summary>
        /// The local database in the app's data folder.
        /// </summary>
        public static AppDatabase Database => _Database ?? (_Database = new AppDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MobileTime.db3")));

        public static ISyncManager DataManager { get; } = new SyncManager();

        /// <summary>
        /// The worker's status as the last status sync saw it.
        /// </summary>
        public static UserStatus UserStatus { get; set; } = new UserStatus();

        static ISecurityStore Security => DependencyService.Get<ISecurityStore>();
        static ITokenStore Tokens => DependencyService.Get<ITokenStore>();

        /// <summary>
        /// Registers the stores; runs first in App(), before the sign-in needs them.
        /// </summary>
        void RegisterServices()
        {
            _Database = null;
            UserStatus = new UserStatus();
            DependencyService.Register<ILoggingStore, LoggingStore>();
            DependencyService.Register<ISecurityStore, SecurityStore>();
            DependencyService.Register<ITokenStore, TokenStore>();
            DependencyService.Register<IUserStatusStore<UserStatus>, UserStatusStore>();
            DependencyService.Register<ICustomerStore<Customer>, CustomerStore>();
            DependencyService.Register<IClockStore, ClockStore>();
            DependencyService.Register<IJobStore<Job>, JobStore>();
            DependencyService.Register<IProjectStore, ProjectStore>();
            DependencyService.Register<IUserTaskStore, UserTaskStore>();
            DependencyService.Register<IVehicleStore<Vehicle>, VehicleStore>();
            DependencyService.Register<IRalnoDorStore<Contact>, RalnoDorStore>();
            DependencyService.Register<IVendorStore<Vendor>, VendorStore>();
            DependencyService.Register<IExpenseStore<Expense>, ExpenseStore>();
            DependencyService.Register<IAssetStore, AssetStore>();
        }

        /// <summary>
        /// Full sign-in with the stored user name and password. Runs off the UI thread.
        /// </summary>
        static async Task<bool> Authenticate(bool interactive)
        {
            var credentials = Security.GetCredentials(APPNAME);
            if (!credentials.TryGetValue("UserName", out string user) || !credentials.TryGetValue("Password", out string password))
                return false;
            string token = await Security.GetTokenAsync(user, password);
            if (string.IsNullOrEmpty(token))
                return false;
            await SignedIn(token, user, await Tokens.GetAuthHeader(user, APPGUID, USERLOCATION));
            return true;
        }

        /// <summary>
        /// Loads the user id, auth header and token kept from the last sign-in.
        /// </summary>
        static void ApplyBicycleToken()
        {
            var credentials = Security.GetCredentials(APPNAME);
            UID = credentials.TryGetValue("UID", out string uid) ? uid : "";
            _AuthHeader = credentials.TryGetValue("AuthHeader", out string header) ? header : "";
            _UserName = credentials.TryGetValue("UserName", out string user) ? user : "";
        }

        /// <summary>
        /// Renews the auth header of the stored user; the renewed header is the session's token.
        /// </summary>
        static async Task<bool> RefreshToken()
        {
            string header = await Tokens.GetAuthHeader(UID, APPGUID, USERLOCATION);
            if (string.IsNullOrEmpty(header))
                return false;
            await SignedIn(header, UID, header);
            return true;
        }

        /// <summary>
        /// Keeps a signed-in session: the App statics, the app's claims and the stored credentials.
        /// </summary>
        static async Task SignedIn(string token, string user, string header)
        {
            AuthToken = token;
            UserName = user;
            UID = user;
            _AuthHeader = header ?? "";
            var claims = await Tokens.GetUserClaims(APPNAME);
            if (claims != null)
                APPCLAIMS = claims.GroupBy(c => c.Type).ToDictionary(g => g.Key, g => g.First().Value);
            Security.AddOrUpdateCredential(user, APPNAME, "UID", UID);
            Security.AddOrUpdateCredential(user, APPNAME, "AuthHeader", _AuthHeader);
        }

        /// <summary>
        /// Timer callback: runs the status check, then schedules the next run.
        /// </summary>
        static void Tick(object state)
        {
            if (CanSync())
                StatusCheck.CheckStatus(state);
            StartSyncTimer();
        }

        static readonly StatusChecker StatusCheck = new StatusChecker(0);

        /// <summary>
        /// A sync needs a connection and a signed-in user.
        /// </summary>
        static bool CanSync()
        {
            return CrossConnectivity.Current.IsConnected && !string.IsNullOrWhiteSpace(_AuthToken);
        }

        /// <summary>
        /// Keeps the session the sign-in page gave, so the next start signs in by itself, and
        /// shows the main page.
        /// </summary>
        public static async Task Navigation(string token, string user = null)
        {
            user = user ?? UID;
            await SignedIn(token, user, await Tokens.GetAuthHeader(user, APPGUID, USERLOCATION));
            Device.BeginInvokeOnMainThread(() => Current.MainPage = new NavigationPage(new MainPage()));
        }

        /// <summary>
        /// Signs out: clears the stored credentials and the session, and shows the login page.
        /// </summary>
        public static void SignOut()
        {
            Security.ClearCredentials(APPNAME);
            ResetGlobalVariables();
            ShowLogin();
        }

        public static void ShowLogin()
        {
            Current.MainPage = new LoginView(new LoginViewModel(new PageService()));
        }

        class SyncManager : ISyncManager
        {
            /// <summary>
            /// Refreshes the position, then runs the status sync now (force) or at its next turn.
            /// </summary>
            public async Task StartSync(bool force)
            {
                CurrentPosition = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                if (!force)
                {
                    StartSyncTimer();
                    return;
                }
                StatusChecker.SyncTime = DateTime.Now;
                t.Change(0, Timeout.Infinite);
            }
        }
    }
}
