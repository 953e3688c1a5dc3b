/*
 * Declares customer searches by name, optionally near a longitude and latitude, each in blocking
 * and Task-returning form.
 */
namespace MobileTime_vNext.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Customer here is a type parameter, not the model class, and it shadows any Customer brought
    /// in by using Models.
    /// </summary>
    public interface ICustomerStore<Customer>
    {
        System.Collections.Generic.List<Customer> GetCustomers(string AuthCode, string Name);
        System.Threading.Tasks.Task<System.Collections.Generic.List<Customer>> GetCustomersAsync(string AuthCode, string Name);
        System.Collections.Generic.List<Customer> GetCustomers(string AuthCode, string Name, double Lng, double Lat);
        System.Threading.Tasks.Task<System.Collections.Generic.List<Customer>> GetCustomersAsync(string AuthCode, string Name, double Lng, double Lat);

    }
}
