/*
 * Declares vehicle and mileage operations over a caller-chosen type, each taking an auth token;
 * most come as a blocking and async pair.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    public interface IVehicleStore<Vehicle>
    {
        List<Vehicle> GetVehicles(string AuthToken);

        Task<List<Vehicle>> GetVehiclesAsync(string AuthToken);

        int GetVehicleMileage(string AuthToken, int ID);

        Task<int> GetVehicleMileageAsync(string AuthToken, int ID);

        bool SaveVehicleMileage(string AuthToken, int ID, string Odometer, string Location, string Reimburse);


        Task<bool> SaveVehicleMileageAsync(string AuthToken, int ID, string Odometer, string Location, string Reimburse);

        /// <summary>
        /// Unlike the other saves, this one takes a starting and an ending odometer reading and no
        /// reimburse value.
        /// </summary>
        Task<bool> SaveVehicleMileagev2Async(string AuthToken, int VehicleID, string StartingOdometer, string EndingOdometer, string Location);

    }



}
