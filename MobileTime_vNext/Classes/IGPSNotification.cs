namespace MobileTime_vNext
{
    /// <summary>
    /// Tells the user while the app reads the device's position; each platform registers its own.
    /// </summary>
    public interface IGPSNotification
    {
        void TurnOnNotification();
        void TurnOffNotification();
    }
}
