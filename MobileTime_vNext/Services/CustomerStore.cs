/*
 * Looks up customers by name through the time service's GetCustomers method, sending a position
 * along with the name. The four-argument async method does all the work: it posts the form, reads
 * the reply as a DataSet and maps each row of the first table to a Customer. The other overloads
 * route to it. When no position is given they pass 0 for both coordinates, and the synchronous
 * ones block on its result.
 */
using System.Collections.Generic;
using MobileTime_vNext.ViewModels;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using System.Net.Http;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Customer lookups against the time service; each call is independent and opens and disposes
    /// its own HttpClient.
    /// </summary>
    public class CustomerStore : BaseViewModel, ICustomerStore<Customer>
    {
        private string Logger = "CustomerStore";

        /// <summary>
        /// The customers whose name matches, nearest to the given position first; an empty list on
        /// any failure, reported through Messages.
        /// </summary>
        public async Task<List<Customer>> GetCustomersAsync(string AuthCode,string Name, double Lng, double Lat)
        {
            // Created before the try so the catch can return it; customers mapped before a failing
            // row are kept, so a failure midway gives a partial list.
            List<Customer> Customers = new List<Customer>();
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("authtoken", AuthCode);
                parameters.Add("name", Name);
                // Invariant culture writes -81.5 as "-81.5" even on a device that uses a comma for
                // decimals.
                parameters.Add("lng", Lng.ToString(CultureInfo.InvariantCulture));
                parameters.Add("lat", Lat.ToString(CultureInfo.InvariantCulture));

                using var client = new HttpClient();
                var postResponse = await client.PostAsync(App.MobileTimeSvc + "GetCustomers", new FormUrlEncodedContent(parameters));
                var myDataSet = new DataSet();
                // The HTTP status isn't checked; a reply that isn't XML throws in ReadXml, and one
                // without tables throws at Tables[0], both ending in the catch.
                myDataSet.ReadXml(XmlReader.Create(new StringReader(await postResponse.Content.ReadAsStringAsync())));

                foreach (DataRow newrow in myDataSet.Tables[0].Rows)
                {
                    // Coordinates are parsed in invariant culture, the same way they were sent; an
                    // empty or DBNull cell throws and stops the mapping.
                    Customers.Add(new Customer()
                    {
                        NameID = Convert.ToInt32(newrow["NameID"]),
                        Name = newrow["Name"].ToString(),
                        LocationName = newrow["LocationName"].ToString(),
                        Address1 = newrow["Address1"].ToString(),
                        Address2 = newrow["Address2"].ToString(),
                        City = newrow["City"].ToString(),
                        State = newrow["State"].ToString(),
                        Zip = newrow["Zip"].ToString(),
                        Country = newrow["Country"].ToString(),
                        Latitude = Convert.ToDouble(newrow["Latitude"], CultureInfo.InvariantCulture),
                        Longitude = Convert.ToDouble(newrow["Longitude"], CultureInfo.InvariantCulture)
                    });
                }
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage("GetCustomersAsync", ex.Message);
            }
            return Customers;
        }
        /// <summary>
        /// Blocks the calling thread until the lookup completes.
        /// </summary>
        public List<Customer> GetCustomers(string AuthCode, string Name) => GetCustomersAsync(AuthCode, Name).Result;
        /// <summary>
        /// Sends 0 for both coordinates rather than leaving them out of the form.
        /// </summary>
        public Task<List<Customer>> GetCustomersAsync(string AuthCode, string Name) => GetCustomersAsync(AuthCode, Name, 0, 0);
        public List<Customer> GetCustomers(string AuthCode, string Name, double Lng, double Lat) => GetCustomersAsync(AuthCode, Name, Lng, Lat).Result;
    }


}
