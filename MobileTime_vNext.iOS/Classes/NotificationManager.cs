/*
 * Shows local notifications through the iOS notification center once the user allows alerts and
 * sounds, and hands shared code the iOS assembly for reading embedded resources.
 */
using System.Reflection;
using System.Threading.Tasks;
using UserNotifications;

namespace MobileTime_vNext.iOS.Classes
{
    /// <summary>
    /// Shows the app's notifications through the system notification center.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        public async Task ScheduleNotification(string title, string message, int id)
        {
            var center = UNUserNotificationCenter.Current;
            // Authorization is asked on every call; when refused, the method returns quietly and
            // nothing is scheduled.
            var (granted, _) = await center.RequestAuthorizationAsync(UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound);
            if (!granted)
                return;
            var content = new UNMutableNotificationContent { Title = title, Body = message };
            // Non-repeating trigger: the notification appears once, one second after scheduling.
            var trigger = UNTimeIntervalNotificationTrigger.CreateTrigger(1, false);
            // The numeric id becomes the identifier, so scheduling with the same id again replaces
            // a pending notification.
            await center.AddNotificationRequestAsync(UNNotificationRequest.FromIdentifier(id.ToString(), content, trigger));
        }
    }

    /// <summary>
    /// The iOS head's assembly holds the embedded resources.
    /// </summary>
    public class AssemblyResourceReader : IAssemblyResourceReader
    {
        public Assembly Assembly => typeof(AssemblyResourceReader).Assembly;
    }
}
