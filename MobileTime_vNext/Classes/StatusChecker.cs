using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using MobileTime_vNext.Services;
using MobileTime_vNext.Views;
using MobileTime_vNext.Models;
using Xamarin.Auth;
using MobileTime_vNext;

namespace MobileTime_vNext.Classes
{
    /// <summary>
    /// Polls the server for the worker's punch-in status and raises static events that views
    /// subscribe to.
    /// </summary>
    public class StatusChecker : BaseViewModel
    {
        private int invokeCount;
        private int maxCount;

        /// <summary>
        /// Static events are raised with a null sender, so handlers must not rely on it.
        /// </summary>
        public static event EventHandler UserStatusUpdated;
        public static event EventHandler PunchedInSinceChanged;
        public static event EventHandler ContactRefreshed;
        public static event EventHandler WeeklyHoursWorkedChanged;

        /// <summary>
        /// When the next sync is due; it starts at the app's start.
        /// </summary>
        public static DateTime SyncTime = DateTime.Now;

        /// <summary>
        /// The checker pages ask for a status check now.
        /// </summary>
        public static StatusChecker Instance { get; } = new StatusChecker(0);

        public void CheckCurrentUserStatus() => SyncCurrentStatus();

        public StatusChecker(int count)
        {
            invokeCount = 0;
            maxCount = count;
        }

        /// <summary>
        /// Shaped as a timer callback taking a state object; invokeCount and maxCount are set here
        /// but not read in this class.
        /// </summary>
        public void CheckStatus(object stateInfo)
        {
            // SyncTime is the next-due marker; a sync runs only once the elapsed time since it
            // reaches Settings.SyncTime milliseconds.
            TimeSpan duration = DateTime.Now.Subtract(SyncTime);
            if (duration.TotalMilliseconds >= Settings.SyncTime)
            {
                try
                {
                    SyncCurrentStatus().Wait();
                }
                catch (Exception) { StatusChecker.SyncTime = StatusChecker.SyncTime.AddMinutes(15); }
            }
        }
        /// <summary>
        /// Reads the device's position and sends it with a status sync now, also when the device
        /// has not moved (so no position change started a sync).
        /// </summary>
        public static Task ProcessGPSNoMove() => App.DataManager.StartSync(true);

        /// <summary>
        /// CheckStatus waits for it, so its exceptions reach the try there.
        /// </summary>
        public async static Task SyncCurrentStatus()
        {
            ILoggingStore fLog;
            fLog = DependencyService.Get<ILoggingStore>();

            List<UserStatus> status = await DependencyService.Get<IUserStatusStore<UserStatus>>().GetPunchinStatusAsync(Settings.AuthToken, Settings.MobileLongitude, Settings.MobileLatitude);
            // Only the first returned status is used, and the local copy is refreshed only when
            // WorkStatus differs, so changes to other fields alone are not picked up.
            if (status != null && status.Count > 0 && App.UserStatus.WorkStatus != status[0].WorkStatus) // Check if it different from what the last refresh said
            {
                App.UserStatus.CellPhone = status[0].CellPhone;
                App.UserStatus.Customer = status[0].Customer;
                App.UserStatus.Division = status[0].Division;
                App.UserStatus.Extension = status[0].Extension;
                App.UserStatus.Name = status[0].Name;
                App.UserStatus.PunchedInMinutes = status[0].PunchedInMinutes;
                App.UserStatus.StatusDateTime = status[0].StatusDateTime;
                App.UserStatus.TaskDescription = status[0].TaskDescription;
                App.UserStatus.TaskID = status[0].TaskID;
                App.UserStatus.TaskPunchInDateTime = status[0].TaskPunchInDateTime;
                App.UserStatus.WeeklyHoursWorked = status[0].WeeklyHoursWorked;
                App.UserStatus.WorkStatus = status[0].WorkStatus;

                // The notification and UserStatusUpdated fire only on a change into Available,
                // never on a change into Unavailable.
                if (App.UserStatus.WorkStatus == (int)Status.Available)
                {
                    await DependencyService.Get<INotificationManager>().ScheduleNotification(NotificationCenterHandler.NotificationTitle, NotificationCenterHandler.NotificationMessage, NotificationCenterHandler.NotificationID);
                    StatusChecker.UserStatusUpdated?.Invoke(null, EventArgs.Empty);
                }

                // Raised on every detected status change, whichever direction.
                StatusChecker.PunchedInSinceChanged?.Invoke(null, EventArgs.Empty);
            }

            // This runs on every call, so SyncTime advances by SyncFrequency once per sync,
            // whether or not a change was detected.
            StatusChecker.SyncTime = StatusChecker.SyncTime.AddMinutes(Settings.SyncFrequency);
        }
    }
}
