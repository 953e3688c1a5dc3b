using System;
using System.IO;
using System.Linq;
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
            DependencyService.Register<IGeolocationService, GeolocationService>();
            DependencyService.Register<IMediaPickerService, MediaPickerService>();
            DependencyService.Register<ISystemHelper, SystemHelper>();
            DependencyService.Register<IObtainTask, ObtainTask>();
            DependencyService.Register<IFileSystem, AppFileSystem>();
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
        static void LoadStoredCredentials()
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

        #region Clock in / clock out
        /// <summary>
        /// How long a lunch break is, as hours:minutes.
        /// </summary>
        public static string DefaultLaunchDuration = "00:30";

        /// <summary>
        /// The device's position as the last sync read it.
        /// </summary>
        public static double Latitude => _CurrentPosition.Latitude;
        public static double Longitude => _CurrentPosition.Longitude;

        /// <summary>
        /// Whole days since the last punch on this device (the current job's start, or the end of
        /// the job clocked out last); -1 when there was none within the span.
        /// </summary>
        public static int IsPastTime(TimeSpan span)
        {
            Job last = Database.GetCurrentJob(true);
            DateTime? at = last?.EndTime ?? last?.StartTime;
            return at == null || DateTime.Now - at.Value > span ? -1 : (DateTime.Now - at.Value).Days;
        }

        /// <summary>
        /// Asks for the permissions a punch needs (location); returns how many were refused.
        /// </summary>
        public static async Task<int> CheckPermissions()
        {
            return await PermissionsHelper.HandlePermission() == Plugin.Permissions.Abstractions.PermissionStatus.Granted ? 0 : 1;
        }

        /// <summary>
        /// Kilometres from the device's position to the given point (great-circle distance).
        /// </summary>
        public static double GetDistance(double latitude, double longitude)
        {
            double dLat = (latitude - Latitude) * Math.PI / 180, dLng = (longitude - Longitude) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Latitude * Math.PI / 180) * Math.Cos(latitude * Math.PI / 180) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// Clocks in: the job (a new one for the customer when none was picked) gets a task, the
        /// task a time card; then the task is the current one here and in the task fields.
        /// Throws when the time service refuses.
        /// </summary>
        public static async Task SaveJobIn(double latitude, double longitude, Customer customer, Job job, TimeSpan startTime, DateTime startDate, string jobName, int lunchMinutes, bool useCurrentPosition)
        {
            DateTime start = startDate.Date + startTime;
            Messages.Instance.ErrorMessage = "";
            long projectId = job?.ID ?? await DependencyService.Get<IProjectStore>().CreateProjectAsync(AuthToken, customer.Name, jobName);
            int taskId = projectId > 0 ? await DependencyService.Get<IUserTaskStore>().CreateTaskAsync(AuthToken, projectId, jobName) : 0;
            long timeId = taskId > 0 ? await DependencyService.Get<IClockStore>().PunchInTaskAsync(AuthToken, start, taskId.ToString(), customer.Name, jobName, null, null) : 0;
            if (timeId <= 0)
                throw new Exception("The time service did not take the clock in. " + Messages.Instance.ErrorMessage);

            job = job ?? new Job { ID = (int)projectId, ShortDescription = jobName };
            job.CustomerId = customer.NameID;
            job.StartTime = start;
            job.EndTime = null;
            if (useCurrentPosition)
            {
                job.Latitude = latitude;
                job.Longitude = longitude;
            }
            Database.SaveCustomer(customer);
            Database.SaveJob(job);
            Database.SaveJobMaterials(job.ID, await DependencyService.Get<IUserTaskStore>().GetMaterialsByTaskAsync(AuthToken, taskId) ?? new System.Collections.Generic.List<Material>());
            Database.SaveCurrentTask(new UserTask { ID = (int)timeId, TaskID = taskId, StartTime = start, Customer = customer.Name, TaskDescription = jobName, JobId = job.ID, CustomerId = customer.NameID, Lunch = lunchMinutes.ToString() });

            TaskID = taskId;
            TaskCustomer = customer.Name;
            TaskDescription = jobName;
            TaskPunchInDateTime = start;
        }

        /// <summary>
        /// Clocks the task out (its time card, by the task's ID) with the work done and the lunch
        /// minutes; then no task is current. Throws when the time service refuses.
        /// </summary>
        public static async Task<bool> SaveJobOut(double latitude, double longitude, Customer customer, UserTask task, TimeSpan endTime, DateTime endDate, string workDone, string lunch, int lunchMinutes, bool useCurrentPosition)
        {
            DateTime end = endDate.Date + endTime;
            Messages.Instance.ErrorMessage = "";
            long timeId = await DependencyService.Get<IClockStore>().PunchOutTaskAsync(AuthToken, task.ID.ToString(), task.StartTime, end, workDone, null, null, null, null, task.Materials, lunchMinutes.ToString());
            if (timeId <= 0)
                throw new Exception("The time service did not take the clock out. " + Messages.Instance.ErrorMessage);

            Database.EndCurrentTask(end);
            TaskID = 0;
            TaskCustomer = null;
            TaskDescription = null;
            TaskPunchInDateTime = null;
            return true;
        }
        #endregion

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
                // Runs here rather than on the timer, whose due check a sync still in flight could
                // put off by moving SyncTime on.
                StatusChecker.SyncTime = DateTime.Now;
                if (CanSync())
                {
                    try { await StatusChecker.SyncCurrentStatus(); }
                    catch (Exception) { StatusChecker.SyncTime = StatusChecker.SyncTime.AddMinutes(15); }
                }
            }
        }
    }
}
