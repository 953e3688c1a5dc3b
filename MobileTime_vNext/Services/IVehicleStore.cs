using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Store for vehicles and odometer readings, generic over the vehicle model type. Every call
    /// takes the caller's auth token.
    /// </summary>
    public interface IVehicleStore<Vehicle>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<Vehicle> GetVehicles(string AuthToken);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<List<Vehicle>> GetVehiclesAsync(string AuthToken);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        int GetVehicleMileage(string AuthToken, int ID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<int> GetVehicleMileageAsync(string AuthToken, int ID);

        /// <summary>
        /// Odometer, location and reimbursement flag are passed as strings, so parsing and
        /// validation are up to the implementation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SaveVehicleMileage(string AuthToken, int ID, string Odometer, string Location, string Reimburse);


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<bool> SaveVehicleMileageAsync(string AuthToken, int ID, string Odometer, string Location, string Reimburse);

        /// <summary>
        /// Takes both start and end odometer readings, unlike the single-reading save above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        Task<bool> SaveVehicleMileagev2Async(string AuthToken, int VehicleID, string StartingOdometer, string EndingOdometer, string Location);

    }



}
