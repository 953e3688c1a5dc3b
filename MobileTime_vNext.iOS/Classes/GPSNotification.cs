using UserNotifications;

namespace MobileTime_vNext.iOS.Classes
{
    /// <summary>
    /// Shows a notification while the app reads the device's position and takes it away after.
    /// </summary>
    public class GPSNotification : IGPSNotification
    {
        const string Id = "gps";

        public void TurnOnNotification()
        {
            var content = new UNMutableNotificationContent { Title = App.APPNAME, Body = "Reading your position" };
            var trigger = UNTimeIntervalNotificationTrigger.CreateTrigger(1, false);
            UNUserNotificationCenter.Current.AddNotificationRequest(UNNotificationRequest.FromIdentifier(Id, content, trigger), null);
        }

        public void TurnOffNotification()
        {
            UNUserNotificationCenter.Current.RemovePendingNotificationRequests(new[] { Id });
            UNUserNotificationCenter.Current.RemoveDeliveredNotifications(new[] { Id });
        }
    }
}
