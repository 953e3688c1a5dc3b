using System.Collections.Generic;
using MobileTime_vNext.ViewModels;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using System.Net.Http;

namespace MobileTime_vNext.Services
{
    public class CustomerStore : BaseViewModel, ICustomerStore<Customer>
    {
        private string Logger = "CustomerStore";

        /// <summary>
        /// Always an empty list; the name and coordinates are not used.
        /// </summary>
        public async Task<List<Customer>> GetCustomersAsync(string AuthCode,string Name, double Lng, double Lat)
        {
           
            #region DatabaseMock
            List<Customer> Customers = new List<Customer>();
            #endregion
          
            return Customers;
        }
            public List<Customer> GetCustomers(string AuthCode, string Name) => GetCustomersAsync(AuthCode, Name).Result;
        public Task<List<Customer>> GetCustomersAsync(string AuthCode, string Name) => GetCustomersAsync(AuthCode, Name, 0, 0);
        public List<Customer> GetCustomers(string AuthCode, string Name, double Lng, double Lat) => GetCustomersAsync(AuthCode, Name, Lng, Lat).Result;
}


}
