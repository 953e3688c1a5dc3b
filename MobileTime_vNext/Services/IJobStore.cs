/*
 * Declares a job lookup by customer, project id and description, and the creation of a customer
 * location at a point. Each comes in blocking and Task-returning form.
 */
namespace MobileTime_vNext.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    public interface IJobStore<Job>
    {
        System.Collections.Generic.List<Job> GetJobs(string AuthCode, string Customer, string ProjectID, string Description);
        System.Threading.Tasks.Task<System.Collections.Generic.List<Job>> GetJobsAsync(string AuthCode, string Customer, string ProjectID, string Description);
        /// <summary>
        /// Longitude comes before latitude, as in the customer and status stores.
        /// </summary>
        bool CreateLocation(string AuthToken, string Customer, double Lng, double Lat);
        System.Threading.Tasks.Task<bool> CreateLocationAsync(string AuthToken, string Customer, double Lng, double Lat);
    }
}
