/*
 * Holds the app's shared static state (server addresses, sign-in data, current status and task
 * details) and picks the first page when the app is constructed. When the device is online the
 * constructor tries Authenticate. Failing that, it calls LoadStoredCredentials and then
 * RefreshToken, and shows MainPage on success or LoginView otherwise. It then drives one shared
 * one-shot timer t that runs Tick; start-up, resume, reconnection and position changes each
 * reschedule it through Change. ResetGlobalVariables wipes the per-user part of this state between
 * sign-ins.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MobileTime_vNext.Services;
using MobileTime_vNext.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using MobileTime_vNext.Common;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;
using MobileTime_vNext.Models;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace MobileTime_vNext
{
    public partial class App : Application
    {
        /// <summary>
        /// Single process-wide timer created with an infinite period, so each Change arms exactly
        /// one more Tick rather than a repeating schedule.
        /// </summary>
        public static System.Threading.Timer t;
        public string Logger;
        public static string OLDSERVERPATH = "https://www.timeservice.example:6005";
        public static string VNEXTSERVERPATH = "https://rel507wcsapi.timeservice.example/api";
        public static string VNEXTSTSSERVERPATH = "https://stsvnext.timeservice.example";
        public static string RALNODORSERVERPATH = "https://ralnodor.timeservice.example/api";
        public static string APPGUID = "YOUR-APP-GUID";
        public static string UID = "";
        public static string USERLOCATION = "";
        public static string APPNAME = "Mobile Time";
        public static string RalnoDorAuth = "";
        private static IDictionary<string, string> _APPCLAIMS = new Dictionary<string, string>();
        private static Dictionary<string, string> _ClientIDs = new Dictionary<string, string>();

        #region Properties
        private static string _AuthHeader = "";
        private static Position _CurrentPosition;
        private static string _AuthToken;
        private static string _UserName;
        private static int _AppSource;
        public static int _PunchedInMinutes;
        public static IDictionary<string, string> APPCLAIMS { get { return _APPCLAIMS; } set { _APPCLAIMS = value; } }
        public static Dictionary<string, string> ClientIDs { get { return _ClientIDs; } set { _ClientIDs = value; } }
        public static string AuthHeader { get { return _AuthHeader; } set { _AuthHeader = value; } }
        public static Position CurrentPosition { get { return _CurrentPosition; } set { _CurrentPosition = value; } }
        public static string AuthToken { get { return _AuthToken; } set { _AuthToken = value; } }
        public static string UserName { get { return _UserName; } set { _UserName = value; } }
        public static int AppSource { get { return _AppSource; } set { _AppSource = value; } }
        public static int PunchedInMinutes { get { return _PunchedInMinutes; } set { _PunchedInMinutes = value; } }
        private static int _CurrentStatus;
        private static Contact _LogedInContact;
        public static bool _ContactNeedsRefreshing;
        private static int _TaskID;
        private static string _TaskCustomer;
        private static string _TaskDescription;
        private static DateTime? _TaskPunchInDateTime;
        private static DateTime? _StatusDateTime;
        private static bool _VerboseLogging;
        private static decimal _WeeklyHoursWorked;
        public static int CurrentStatus { get { return _CurrentStatus; } set { _CurrentStatus = value; } }
        public static Contact LogedInContact { get { return _LogedInContact; } set { _LogedInContact = value; } }
        public static bool ContactNeedsRefreshing { get { return _ContactNeedsRefreshing; } set { _ContactNeedsRefreshing = value; } }
        public static int TaskID { get { return _TaskID; } set { _TaskID = value; } }
        public static string TaskCustomer { get { return _TaskCustomer; } set { _TaskCustomer = value; } }
        public static string TaskDescription { get { return _TaskDescription; } set { _TaskDescription = value; } }
        public static DateTime? TaskPunchInDateTime { get { return _TaskPunchInDateTime; } set { _TaskPunchInDateTime = value; } }
        public static DateTime? StatusDateTime { get { return _StatusDateTime; } set { _StatusDateTime = value; } }
        public static bool VerboseLogging { get { return _VerboseLogging; } set { _VerboseLogging = value; } }
        public static decimal WeeklyHoursWorked { get { return _WeeklyHoursWorked; } set { _WeeklyHoursWorked = value; } }
        #endregion

        public App()
        {
            InitializeComponent();
            RegisterServices();

            // Written inside the Task.Run lambdas below; reading it afterwards is sound because
            // Wait returns only after the lambda has finished.
            bool isAuth = false;
            if (CrossConnectivity.Current.IsConnected)
            {
                // Running the async call on a pool thread and blocking with Wait lets the
                // constructor have a definite result before choosing the page; awaiting it
                // directly while the UI thread is blocked could deadlock on the UI context.
                Task.Run(async () =>
                {
                    isAuth = await Authenticate(false);
                }).Wait();
            }

            if (!isAuth)
            {
                // Reached when offline or when Authenticate returned false.
                LoadStoredCredentials();
                // RefreshToken is tried only if both UID and the auth header are non-blank at this
                // point; otherwise isAuth stays false and the login view is shown.
                if (!string.IsNullOrWhiteSpace(UID) && !string.IsNullOrWhiteSpace(_AuthHeader))
                {
                    Task.Run(async () =>
                    {
                        isAuth = await RefreshToken();
                    }).Wait();
                }
            }

            if (isAuth)
                MainPage = new NavigationPage(new MainPage());
            else
            {
                // Logging errors are swallowed so a failed log call can never keep the login view
                // from being set.
                if (_VerboseLogging)
                {
                    try
                    {
                        APIVer3.LogProcessService.SendProcessLog("Auth failed and user is directed to login page");
                    }
                    catch (Exception ex)
                    { }
                }
                MainPage = new LoginView(new ViewModels.LoginViewModel(new ViewModels.PageService()));
            }

            // Fires Tick once, 1 second after start, with no state object; the StartSyncTimer call
            // below queues a Change that replaces this due time with 10 seconds once it runs.
            t = new System.Threading.Timer(new TimerCallback(Tick),
null, 1000, Timeout.Infinite);
            // create new session for each new app. session should live till app is closed.
            if (string.IsNullOrWhiteSpace(CommonVariables.SessionID))
                CommonVariables.SessionID = Guid.NewGuid().ToString();
            StartSyncTimer();
            
            // Handlers are attached only after t is created, so position and connectivity events
            // can never reach a null timer from here.
            CrossGeolocator.Current.PositionChanged += Location_PositionChanged;

            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        /// <summary>
        /// Requires t to have been set by the constructor; the Change runs on a pool thread so
        /// callers, including UI event handlers, never wait on it, and each call pushes the next
        /// Tick to 10 seconds from that moment.
        /// </summary>
        public static void StartSyncTimer()
        {
            Task.Run(() =>
            {
                App.t.Change(10000, Timeout.Infinite);
            });
        }
        /// <summary>
        /// The position is stored on every event, but the sync is pulled forward to 0.5 seconds
        /// only when CanSync returns true; e.g. a move 3 s after a resume makes Tick due at about
        /// 3.5 s instead of 10 s.
        /// </summary>
        private void Location_PositionChanged(object sender, PositionEventArgs e)
        {
            CurrentPosition = e.Position;
            if (CanSync())
            {
                try
                {
                    Task.Run(() =>
                    {
                        t.Change(500, Timeout.Infinite);
                    });
                }
                catch { }
            }
        }
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only reconnection reschedules; losing the connection leaves any pending Tick as it
            // is.
            if (e.IsConnected)
            {
                App.StartSyncTimer();
            }
        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        /// <summary>
        /// Resuming re-arms the timer so a sync follows 10 seconds after the app returns to the
        /// foreground.
        /// </summary>
        protected override void OnResume()
        {
            App.StartSyncTimer();
        }

        /// <summary>
        /// Clears all per-user state so the next sign-in starts empty, and makes the next status
        /// sync due at once. Claims and client ids get new dictionaries rather than being cleared
        /// in place. The session id and the timer are left alone, so they outlive a sign-out.
        /// </summary>
        public static void ResetGlobalVariables()
        {
            // Code that kept a reference to the old dictionaries still sees the old entries; only
            // reads through APPCLAIMS and ClientIDs get the empty ones.
            _APPCLAIMS = new Dictionary<string, string>();
            _ClientIDs = new Dictionary<string, string>();

            UID = "";
            _AuthHeader = "";
            AuthToken = "";
            UserName = "";
            AppSource = 0;
            PunchedInMinutes = 0;
            CurrentStatus = 0;
            LogedInContact = null;
            _ContactNeedsRefreshing = false;
            TaskID = 0;
            TaskCustomer = null;
            TaskDescription = null;
            TaskPunchInDateTime = null;
            StatusDateTime = null;
            _WeeklyHoursWorked = 0;
            UserStatus = new UserStatus();
            Classes.StatusChecker.SyncTime = DateTime.Now;
        }
    }
}
