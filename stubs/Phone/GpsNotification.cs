// Stands in for the iOS notice shown while the app reads the device's position (IGPSNotification):
// prints it and records it with the local notifications.
using MobileTime_vNext;

namespace MobileTime.Phone
{
    public class PrintedGpsNotification : IGPSNotification
    {
        public void TurnOnNotification() => Show("on");

        public void TurnOffNotification() => Show("off");

        static void Show(string state)
        {
            Console.WriteLine("GPS NOTICE " + state);
            PhoneDriver.Current?.Notifications.Add("GPS: " + state);
        }
    }
}
