using System.Collections.Generic;
using MobileTime_vNext.ViewModels;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.Helpers;
using System.Net.Http;

namespace MobileTime_vNext.Services
{
    public class CustomerStore : BaseViewModel, ICustomerStore<Customer>
    {
        private string Logger = "CustomerStore";

        /// <summary>
        /// Always an empty list; the name and coordinates are not used.
        /// </summary>
        public async Task<List<Customer>> List(string AuthCode,string Name, double Lng, double Lat)
        {
           
            #region DatabaseMock
            List<Customer> Customers = new List<Customer>();
            #endregion
          
            return Customers;
        }
    }


}
