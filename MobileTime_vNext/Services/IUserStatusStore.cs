/*
 * Declares reading punch-in status for a token at a longitude and latitude as a list.
 * StatusChecker uses the async form and reads only the first item, after checking that the list is
 * not empty.
 */
namespace MobileTime_vNext.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// UserStatus is a type parameter; StatusChecker supplies the model class of that name.
    /// </summary>
    public interface IUserStatusStore<UserStatus>
    {
        System.Collections.Generic.List<UserStatus> GetPunchinStatus(string AuthToken, double Lng, double Lat);
        System.Threading.Tasks.Task<System.Collections.Generic.List<UserStatus>> GetPunchinStatusAsync(string AuthToken, double Lng, double Lat);
        System.Threading.Tasks.Task<System.Collections.Generic.List<UserStatus>> GetPunchinStatusAsyncTest(string AuthToken, double Lng, double Lat);
    }
}
