/*
 * Declares async vendor search, by text filter near a longitude and latitude, and vendor creation
 * at a point, which returns a long.
 */
using MobileTime_vNext.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    public interface IVendorStore<Vendor>
    {
        Task<List<Vendor>> GetVendors(string AuthToken, string filter, double Longitude, double Latitude);



        Task<long> CreateVendor(string AuthToken, string Name, double Longitude, double Latitude);

    }
}
