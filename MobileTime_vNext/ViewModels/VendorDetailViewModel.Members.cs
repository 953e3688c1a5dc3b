using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Geolocator;

namespace MobileTime_vNext.ViewModels
{
    public partial class VendorDetailViewModel
    {
        /// <summary>
        /// Registers the vendor, at the device's position when UseCurrentPosition is on (else 0,0);
        /// returns its ID, or the store's failure codes (-1 rejected, -99999 unreachable).
        /// </summary>
        async Task<long> CreateLocation()
        {
            double longitude = 0, latitude = 0;
            if (UseCurrentPosition)
            {
                var position = App.CurrentPosition ?? await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                longitude = position.Longitude;
                latitude = position.Latitude;
            }
            try
            {
                return await VendorStore.CreateVendor(App.AuthToken, VendorName, longitude, latitude);
            }
            catch (HttpRequestException)
            {
                return -99999;
            }
        }

        /// <summary>
        /// The user now works at the new vendor's location.
        /// </summary>
        Task AddUserToVendor(long vendorID)
        {
            App.USERLOCATION = vendorID.ToString();
            return Task.CompletedTask;
        }
    }
}
