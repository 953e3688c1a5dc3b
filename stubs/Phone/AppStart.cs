// Stands in for the iOS AppDelegate's FinishedLaunching: points the app's server settings at the
// server stand-in, registers the platform services the app asks for, then LoadApplication(new App()).
using MobileTime_vNext;
using Xamarin.Forms;

namespace MobileTime.Phone
{
    static class AppStart
    {
        /// <summary>Runs on the UI thread. server: e.g. http://127.0.0.1:5080.</summary>
        public static void Launch(string server)
        {
            App.OLDSERVERPATH = server;
            App.VNEXTSERVERPATH = server + "/api";
            App.VNEXTSTSSERVERPATH = server + "/sts";
            App.RALNODORSERVERPATH = server + "/ralnodor/api";
            DependencyService.Register<INotificationManager, PrintedNotifications>();
            DependencyService.Register<IGPSNotification, PrintedGpsNotification>();
            var app = new App();
            Application.Current = app;
            app.SendStart();
        }
    }

    /// <summary>Stands in for the iOS local notifications: prints the notification and records it.</summary>
    public class PrintedNotifications : INotificationManager
    {
        public Task ScheduleNotification(string title, string message, int id)
        {
            Console.WriteLine("NOTIFICATION " + title + ": " + message);
            PhoneDriver.Current?.Notifications.Add(title + ": " + message);
            return Task.CompletedTask;
        }
    }
}
