/*
 * Runs the dashboard screen: it holds bindable status text, colours, icons and enable flags, plus
 * commands that open the job, mileage, status and task-search pages or run log, GPS and credential
 * actions. The constructor sets placeholder values, wires the commands and the StatusChecker
 * events, then starts UpdateCurrentStatus. That method reads the local database's job, call and
 * status strings and maps them to colours, icons, the numeric status and App.CurrentStatus.
 * Refreshes come from those events, from a task change raised by Job In, and from the call-status
 * command, which first reloads the contact list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using MobileTime_vNext.Models;
using System.IO;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Views;
using Plugin.Connectivity;

namespace MobileTime_vNext.ViewModels
{
    public partial class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Used for every page push and alert here, and handed on to each child view model so they
        /// navigate the same way.
        /// </summary>
        IPageService _pageService;
        string Logger = "DashboardViewModel";
        /// <summary>
        /// Numeric status that drives the logo switch: 0 from the constructor, 3 when the call
        /// status is "On Call", 2 for any other call status except "N/A", which leaves the previous
        /// value in place.
        /// </summary>
        int _CurrentStatus;
        
        /// <summary>
        /// Indexed by the status switch: 0 for the normal cases, 2 when time punching is off in
        /// cases 2 and 3, 3 for case 4, and 4 only as the constructor's placeholder before the
        /// first refresh.
        /// </summary>
        public List<string> IconStatus = new List<string> { "Temp_Available_Logo_White.png", "Temp_Onbreak_Logo_White.png", 
                                                            "Temp_Onlunch_Logo_White.png", "Temp_Offshift_Logo_White.png", "Temp_Officebreak_Logo_White.png" };

        /// <summary>
        /// Index 1 is picked only while the job status is "In Job"; every other job status uses
        /// index 0.
        /// </summary>
        public List<string> IconJobStatus = new List<string> { "logo_notonjob.png", "logo_onjob.png" };
        /// <summary>
        /// Index 1 is picked only while the call status is "On Call"; every other call status uses
        /// index 0.
        /// </summary>
        public List<string> IconCallStatus = new List<string> { "logo_notoncall.png", "logo_oncall.png" };

        string _CurrentStatusText;
        string _CallStatusText;
        bool _IsCallStatusEnabled;
        string _CurrentUser;
        string _StatusLogo;
        string _JobStatus;
        string _JobID;
        string _MileageLog;
        string _TaskSearch;
        bool _IsTaskSearchEnabled;
        bool _IsTimePunchEnabled;
        bool _IsJobPunchEnabled;
        bool _IsMilagePunchEnabled;
        bool _ShowPunchDisabledText;
        bool isLoading;
        bool _AreButtonsEnabled;
        string _JobStatusIcon;
        string _CallStatusIcon;
        string _DocumentPath;
        string _MyPunchedInMinutes;
        Color currentStatusButtonColor;
        Color jobStatusButtonColor;
        Color callStatusButtonColor;



        /// <summary>
        /// Write-only; the refresh and the switch read the backing field _CurrentStatus directly.
        /// </summary>
        public int CurrentStatus
        {
            set
            {
                SetProperty(ref _CurrentStatus, value);
            }
        }
        public Color CurrentStatusButtonColor { get => currentStatusButtonColor; set { SetProperty(ref currentStatusButtonColor, value); } }
        public string CurrentStatusText { get => _CurrentStatusText; set { SetProperty(ref _CurrentStatusText, value); } }




        public string CallStatusText { get => _CallStatusText; set { SetProperty(ref _CallStatusText, value); } }
        public bool IsCallStatusEnabled { get => _IsCallStatusEnabled; set { SetProperty(ref _IsCallStatusEnabled, value); } }
        public string CurrentUser { get => _CurrentUser; set { SetProperty(ref _CurrentUser, value); } }
        public string StatusLogo { get => _StatusLogo; set { SetProperty(ref _StatusLogo, value); } }
        public string JobStatus { get => _JobStatus; set { SetProperty(ref _JobStatus, value); } }
        public Color JobStatusButtonColor { get => jobStatusButtonColor; set { SetProperty(ref jobStatusButtonColor, value); } }
        public Color CallStatusButtonColor { get => callStatusButtonColor; set { SetProperty(ref callStatusButtonColor, value); } }
        public string JobID { get => _JobID; set { SetProperty(ref _JobID, value); } }
        public string MileageLog { get => _MileageLog; set { SetProperty(ref _MileageLog, value); } }
        public string TaskSearch { set { SetProperty(ref _TaskSearch, value); } }
        public bool IsTaskSearchEnabled { get => _IsTaskSearchEnabled; set { SetProperty(ref _IsTaskSearchEnabled, value); } }
        public bool IsTimePunchEnabled { get => _IsTimePunchEnabled; set { SetProperty(ref _IsTimePunchEnabled, value); } }
        public bool IsJobPunchEnabled { set { SetProperty(ref _IsJobPunchEnabled, value); } }
        public bool IsMilagePunchEnabled { get => _IsMilagePunchEnabled; set { SetProperty(ref _IsMilagePunchEnabled, value); } }
        public bool ShowPunchDisabledText { get => _ShowPunchDisabledText; set { SetProperty(ref _ShowPunchDisabledText, value); } }
        public bool IsLoading { get => isLoading; set { SetProperty(ref isLoading, value); } }
        public bool AreButtonsEnabled { get => _AreButtonsEnabled; set { SetProperty(ref _AreButtonsEnabled, value); } }
        public string JobStatusIcon { get => _JobStatusIcon; set { SetProperty(ref _JobStatusIcon, value); } }
        public string CallStatusIcon { get => _CallStatusIcon; set { SetProperty(ref _CallStatusIcon, value); } }
        /// <summary>
        /// Write-only; CommandWriteLoggsExecute sets it and then reads _DocumentPath to build the
        /// file path and the alert text.
        /// </summary>
        public string DocumentPath { set { SetProperty(ref _DocumentPath, value); } }
        public string MyPunchedInMinutes { get => _MyPunchedInMinutes; set { SetProperty(ref _MyPunchedInMinutes, value); } }

        /// <summary>
        /// Each command is built in the constructor from a plain action with no can-execute
        /// predicate, so Command always reports it as executable; the Is...Enabled flags are what
        /// gate the buttons.
        /// </summary>
        public ICommand OnCallStatusCommand { set; get; }
        public ICommand CommandViewJobList { set; get; }
        public ICommand CommandViewJobInView { set; get; }
        public ICommand CommandUserStatusChange { set; get; }
        public ICommand CommandViewVehicelMileage { set; get; }
        public ICommand CommandViewTaskSearch { set; get; }
        public ICommand CommandClearCredintials { set; get; }
        public ICommand CommandSendGPS { set; get; }
        public ICommand CommandSendLoggs { set; get; }
        public ICommand CommandSetVerboseLogging { set; get; }
        public ICommand CommandWriteLoggs { set; get; }

        public DashboardViewModel(IPageService pageService)
        {
            _pageService = pageService;

            //var intial status while wating for the timer to call
            IsLoading = true;
            CurrentStatusText = "N/A";
            _CurrentStatus = 0;
            CurrentStatusButtonColor = Color.Gray;
            CurrentUser = App.UserName;

            // Placeholder logo until the first refresh reaches the status switch and picks a real
            // one.
            StatusLogo = IconStatus[4];

            // Job, job ID and mileage are read synchronously so the buttons show stored values
            // before the asynchronous refresh finishes.
            JobStatus = _DBMgr.GetJobStatus();
            JobStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
            IsJobPunchEnabled = false;
            JobStatusIcon = IconJobStatus[0];

            CallStatusText = "N/A";
            CallStatusButtonColor = Color.Gray;
            // Call status is only usable while connected; the refresh evaluates this again each
            // time.
            IsCallStatusEnabled = CrossConnectivity.Current.IsConnected;
            CallStatusIcon = IconCallStatus[0];

            JobID = _DBMgr.GetJobId();
            MileageLog = _DBMgr.GetMileage();

            IsTimePunchEnabled = true;

            IsMilagePunchEnabled = true;
            ShowPunchDisabledText = false;
            IsTaskSearchEnabled = true;
            AreButtonsEnabled = true;

            MyPunchedInMinutes = "N/A";

            CommandViewJobList = new Command(CommandJobListExecute);
            CommandViewJobInView = new Command(CommandJobInExecute);
            CommandViewVehicelMileage = new Command(CommandVehicleMileageExecute);
            CommandUserStatusChange = new Command(CommandUserStatusExecute);
            CommandViewTaskSearch = new Command(CommandTaskSearchExecute);
            CommandClearCredintials = new Command(ClearCredExecute);
            CommandSendGPS = new Command(CommandSendGPSExecute);
            CommandSendLoggs = new Command(CommandSendLoggsExecute);
            CommandSetVerboseLogging = new Command(CommandSetLoggingVerboseLevelExecute);
            CommandWriteLoggs = new Command(CommandWriteLoggsExecute);
            OnCallStatusCommand = new Command(CommandCallStatusExecute);

            // Subscribing to static events keeps this view model alive as long as those
            // publishers. No unsubscribe is shown. The status sync raises them off the UI thread,
            // so the handlers refresh on it.
            StatusChecker.UserStatusUpdated += StatusChecker_UserStatusUpdated;
            StatusChecker.ContactRefreshed += StatusChecker_ContactRefreshed;
            StatusChecker.PunchedInSinceChanged += StatusChecker_PunchedInSinceChanged;


          
            // A constructor cannot await, so this refresh runs on its own and the constructor
            // returns first; IsLoading stays true until the refresh ends.
            UpdateCurrentStatus();

        }

        private void StatusChecker_ContactRefreshed(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(UpdateCurrentStatus);
        }

        private void StatusChecker_PunchedInSinceChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(UpdateCurrentStatus);
        }

        private void StatusChecker_UserStatusUpdated(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(UpdateCurrentStatus);
        }

        /// <summary>
        /// Rebuilds the whole dashboard from stored data: makes sure contacts exist, adds the time
        /// since the last status change to the user line, maps job and call strings to colours and
        /// icons, and then sets the logo and App.CurrentStatus from _CurrentStatus. It is async
        /// void, so callers cannot await it.
        /// </summary>
        public async void UpdateCurrentStatus()
        {
            IsCallStatusEnabled = CrossConnectivity.Current.IsConnected;

            var citems = await _DBMgr.GetContactsAsync();
            // With an empty contact table the phone book is fetched once and the table read again;
            // if that fetch fails, the refresh carries on with whatever is stored.
            if (citems.Count <= 0)
            {
                await GetContacts();
                citems = await _DBMgr.GetContactsAsync();
            }

            // The current contact can be null or have no positive ID; each case only changes what
            // is logged, and the duration step below runs for any non-null contact.
            Contact ct = await _DBMgr.GetCurContactAsync();

            if (ct != null && ct.myContactId > 0)
            {
                DM.Log(Logger, "My Contact info: " + ct.myContactId + " " + ct.FirstName + " " + ct.LastName + " " + ct.CurrentStatusLogoId);
            }
            else
            {
                DM.Log(Logger, "My Contact info 404.");
            }
            

            // Reset to the bare user name first so the "min(s) ago" suffix is not added again on
            // every refresh.
            CurrentUser = App.UserName;

            if(ct != null)
            {
                int cds = ct.CurrentStatusDuration;
                TimeSpan otimeSpan = TimeSpan.FromSeconds(cds);
                DM.Log(Logger, "My Contact duration: " + cds + " " + otimeSpan.TotalMinutes);
                // The seconds are shown in whole minutes, rounded by Convert.ToInt32; for example
                // 150 seconds is 2.5 minutes, which rounds to 2, and 89 seconds is about 1.48,
                // which rounds to 1. Anything under 30 seconds becomes 0 and adds no suffix.
                int minutes = Convert.ToInt32(otimeSpan.TotalMinutes);
                if (minutes >= 1)
                {
                    // For a 300-second duration this gives the user name, a line break and " - 5
                    // min(s) ago".
                    CurrentUser = _CurrentUser + "\n" + " - " + minutes + " min(s) ago";
                }
            }
            else
            {

                DM.Log(Logger, "My Contact 404!?");
            }
            

            JobStatus = _DBMgr.GetJobStatus();
            CurrentStatusText = _DBMgr.GetStatus();
            CallStatusText = _DBMgr.GetCallStatus();
            JobID = _DBMgr.GetJobId();
            MileageLog = _DBMgr.GetMileage();
            // Shown as whole text, so the view gets whatever ToString gives for the value held in
            // App.UserStatus.
            MyPunchedInMinutes = App.UserStatus.PunchedInMinutes.ToString();

            // "In Job" turns the job button red and blocks mileage punching; "Awaiting Call Entry"
            // also blocks mileage but keeps the theme colour; any other string, null included,
            // re-enables mileage.
            if (_JobStatus == "In Job")
            {
                JobStatusButtonColor = Color.Red;
                IsMilagePunchEnabled = false;
                JobStatusIcon = IconJobStatus[1];
            } else if (_JobStatus == "Awaiting Call Entry")
            {
                JobStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                IsMilagePunchEnabled = false;
                JobStatusIcon = IconJobStatus[0];
            }
            else
            {
                JobStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                IsMilagePunchEnabled = true;
                JobStatusIcon = IconJobStatus[0];
            }

            // The call string also sets the numeric status: "On Call" gives 3 (red button), "N/A"
            // keeps the previous value with a gray button, and anything else gives 2 with the
            // theme colour.
            if (_CallStatusText == "On Call")
            {
                CallStatusButtonColor = Color.Red;
                CurrentStatus = 3;
                CallStatusIcon = IconCallStatus[1];
            }
            else if (_CallStatusText == "N/A")
            {
                CallStatusButtonColor = Color.Gray;
                CallStatusIcon = IconCallStatus[0];
            }
            else
            {
                CallStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                CurrentStatus = 2;
                CallStatusIcon = IconCallStatus[0];
            }


            // Each case first stores the number in App.CurrentStatus and then sets the colour and
            // logo; case 4 and the defaults also switch time punching off or on, which later
            // refreshes of cases 2 and 3 read.
            switch (_CurrentStatus)  //logo is based on the non behavior status.. 
            {
                case 1:
                    await CurrentStatusChanged(1);
                    CurrentStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                    StatusLogo = IconStatus[0];
                    IsTimePunchEnabled = true;
                    break;
                case 2:
                    await CurrentStatusChanged(2);
                    CurrentStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                    // Example: after a case 4 refresh turned time punching off, a later
                    // "Available"-type call status (case 2) shows IconStatus[2] instead of
                    // IconStatus[0].
                    if (_IsTimePunchEnabled == true)
                    {
                        StatusLogo = IconStatus[0];
                    }
                    else
                    {
                        StatusLogo = IconStatus[2];
                    }
                    break;
                case 3:
                    await CurrentStatusChanged(3);
                    CurrentStatusButtonColor = Color.Red;
                    if (_IsTimePunchEnabled == true)
                    {
                        StatusLogo = IconStatus[0];
                    }
                    else
                    {
                        StatusLogo = IconStatus[2];
                    }
                    break;
                case 4:
                    await CurrentStatusChanged(4);
                    CurrentStatusButtonColor = Color.Orange;
                    StatusLogo = IconStatus[3];
                    IsTimePunchEnabled = false;
                    break;
                default:
                    await CurrentStatusChanged(0);
                    CurrentStatusButtonColor = Color.FromHex(_CurrentTheme.GetVal(4));
                    StatusLogo = IconStatus[0];
                    IsTimePunchEnabled = true;
                    break;
            }

            // The loading flag is cleared only here, at the end of a refresh that ran to
            // completion.
            IsLoading = false;



        }

        /// <summary>
        /// Records the numeric status the dashboard shows for the rest of the app.
        /// </summary>
        Task CurrentStatusChanged(int status)
        {
            // Completes synchronously; the Task return only lets the switch cases await it.
            App.CurrentStatus = status;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the colleagues' availability into the contact table.
        /// </summary>
        async Task GetContacts()
        {
            try
            {
                // A failed fetch is logged and swallowed, so callers continue with the contact
                // table as it was.
                await _DBMgr.SaveContactsAsync(await RalnoDorStore.GetPhoneBook(null));
            }
            catch (Exception ex)
            {
                DM.Log(Logger, ex.Message);
            }
        }

        /// <summary>
        /// The app's theme colours as hex, by index: 4 is the buttons' colour (the iOS tint).
        /// </summary>
        static class _CurrentTheme
        {
            /// <summary>
            /// Only index 4 is defined, so GetVal with any other index throws KeyNotFoundException.
            /// </summary>
            static readonly Dictionary<int, string> colours = new Dictionary<int, string> { [4] = "#007AFF" };

            public static string GetVal(int index) => colours[index];
        }

        /// <summary>
        /// Job In clocks in unless a job is clocked in already.
        /// </summary>
        public bool IsClockIn => _JobStatus != "In Job";

        /// <summary>
        /// Opens Job In for a task picked in the task search.
        /// </summary>
        public async void EditTask(UserTask task, object unused1, object unused2) => await PushJobIn(task);

        /// <summary>
        /// Opens Job In (for a task, or a new one); a clock-out there refreshes the dashboard.
        /// </summary>
        async Task PushJobIn(UserTask task)
        {
            var jivm = new JobInViewModel(this, task, _pageService);
            // A task change raised by Job In triggers a full dashboard refresh; the handler keeps
            // this view model reachable from the Job In view model.
            jivm.UserTaskChange += (s, e) => UpdateCurrentStatus();
            await _pageService.PushAsync(new JobInView(jivm, _pageService), true);
        }

        /// <summary>
        /// Goes through the same location-permission check as the task-search button.
        /// </summary>
        public void ViewSearchTask() => CommandTaskSearchExecute();

        #region Commands
        /// <summary>
        /// Writes the accumulated log text to a file in local application data and tells the user
        /// where it went.
        /// </summary>
        async void CommandWriteLoggsExecute()
        {
            IsLoading = true;
            // File.WriteAllText replaces any earlier debug.log, so each write holds only the
            // current text.
            DocumentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "debug.log");
            File.WriteAllText(_DocumentPath, DM.Text);
            // Cleared before the alert so the busy state does not stay on behind the dialog.
            IsLoading = false;
            await _pageService.DisplayAlert("Log", "Log written to " + _DocumentPath, "Ok");
        }

        /// <summary>
        /// Reloads the colleagues' availability, where the call status comes from, and shows it.
        /// </summary>
        async void CommandCallStatusExecute()
        {
            // IsLoading is not cleared here; UpdateCurrentStatus clears it when its refresh
            // completes.
            IsLoading = true;
            // Contacts are reloaded first because the call status shown by the refresh comes from
            // that data.
            await GetContacts();
            UpdateCurrentStatus();
        }

        async void CommandJobListExecute()
        {
            IsLoading = true;
            // Unlike Job In and Task Search, the job list view model gets only the page service,
            // not this dashboard.
            var jlvm = new JobListViewModel(_pageService);
            await _pageService.PushAsync(new JobListView(jlvm), true);
            IsLoading = false;
        }

        async void CommandJobInExecute()
        {
            IsLoading = true;
            await PushJobIn(null);
            IsLoading = false;
        }

        async void CommandVehicleMileageExecute()
        {
            IsLoading = true;
            var vmvm = new VehicleMileageViewModel(_pageService);
            await _pageService.PushAsync(new VehicleMileageView(vmvm, _pageService), true);
            IsLoading = false;
        }

        /// <summary>
        /// Opens the status page; the dashboard picks up the change through the StatusChecker
        /// events rather than through a callback.
        /// </summary>
        async void CommandUserStatusExecute()
        {
            IsLoading = true;
            await _pageService.PushAsync(new UserStatusPage(new UserStatusViewModel()), true);
            IsLoading = false;
        }

        async void CommandTaskSearchExecute()
        {
            // Needs location permission first; without it the page is not opened and only an alert
            // is shown.
            var status = await CheckAndRequestLocationPermission();

            if (status != PermissionStatus.Granted)
            {
                await _pageService.DisplayAlert("Location Authorization Requested", "Task Search feature disabled", Z_Hauler_Resources.AppResources.__StringID__9);
            }
            else
            {
                IsLoading = true;
                // Passing this lets the task search call back into EditTask to open Job In for a
                // picked task.
                var tsvm = new TaskSearchViewModel(this, _pageService);
                await _pageService.PushAsync(new TaskSearchView(tsvm, _pageService), true);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Deletes all local database data and the stored credentials for App.APPNAME; the user
        /// stays on the current page.
        /// </summary>
        void ClearCredExecute()
        {
            _DBMgr.DeleteAll();
            SecurityStore.ClearCredentials(App.APPNAME);
        }

        async void CommandSendGPSExecute()
        {
            IsLoading = true;
            // A GPS point is sent only while in a job or on call; otherwise an error alert is
            // shown instead.
            if (_JobStatus == "In Job" || _CallStatusText == "On Call")
            {
                await StatusChecker.ProcessGPSNoMove();
            } else
            {
                await _pageService.DisplayAlert("Error", "Not On Job or Call", "Ok");
            }
            IsLoading = false;
        }


        async void CommandSendLoggsExecute()
        {
            IsLoading = true;
            // Called synchronously on the dashboard view instance held in DashboardView._self,
            // between setting and clearing the busy flag.
            DashboardView._self.SendDebugLoggs();
            IsLoading = false;
        }

        /// <summary>
        /// Switches to verbose logging and starts a fresh session: the buffer is cleared, then
        /// blank lines, a timestamped header and device info are written before the confirmation
        /// entry.
        /// </summary>
        void CommandSetLoggingVerboseLevelExecute()
        {
            DM.SetVerboseLogging();
            DM.Clear();
            DM.LogLine();
            DM.LogLine();
            // "HH" is the 24-hour clock, so morning and evening times stay apart in the log.
            DM.LogLine("STARTING LOGGING SESSION: " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            DM.LogDeviceInfo();
            DM.LogLine();
            DM.LogLine();

            DM.Log("Set", "Logging turned to verbose level mode.");
        }

        #endregion

        #region Permission Methods
        /// <summary>
        /// Checks the LocationAlways permission and asks for it when not granted; returns true only
        /// when the final status is Granted.
        /// </summary>
        async Task<bool> LocationCheck()
        {
            PermissionStatus status = PermissionStatus.Unknown;

            try
            {
                // If the check throws, status stays Unknown, which leads to the request below.
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways);
            }
            catch (Exception ex)
            {
                DM.Log(Logger, ex.Message);
            }

            if (status != PermissionStatus.Granted)
            {
                try
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationAlways });

                    // The result is read by key from the dictionary the request returns; if the
                    // request or the lookup throws, the earlier status is kept.
                    status = results[Permission.LocationAlways];
                   
                }
                catch (Exception ex)
                {
                    DM.Log(Logger, ex.Message);
                }
            }

            if (status == PermissionStatus.Granted)
            {
                DM.Log(Logger, "Location Authorization Requested - GRANTED");
                return true;
            }

            // Denied and every other non-granted status, Unknown included, give false; only the
            // log entry differs.
            if (status == PermissionStatus.Denied)
            {
                DM.Log(Logger, "Location Authorization Requested - Denied");
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the raw status so the caller can tell Granted from the other values.
        /// </summary>
        async Task<PermissionStatus> CheckAndRequestLocationPermission()
        {
            // Checks the Location permission, unlike LocationCheck, which checks LocationAlways.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            
            if (status != PermissionStatus.Granted)
            {
                // Only when the check is not Granted does PermissionsHelper.HandlePermission
                // decide the status that is returned.
                status = await PermissionsHelper.HandlePermission();
            }
            
            return status;
        }

        #endregion

    }
}
