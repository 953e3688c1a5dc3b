using System;
using Plugin.Geolocator;

namespace MobileTime_vNext
{
    /// <summary>
    /// The device's position for the pages that need it fresh.
    /// </summary>
    public interface IGeolocationService
    {
        void ConnectService();
    }

    public class GeolocationService : IGeolocationService
    {
        /// <summary>
        /// Reads the device's position into App.CurrentPosition; later moves arrive through App's
        /// PositionChanged handler.
        /// </summary>
        public async void ConnectService()
        {
            try
            {
                App.CurrentPosition = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<Services.ILoggingStore>().WriteError("Error", "GeolocationService", ex.Message, ex.StackTrace);
            }
        }
    }
}
