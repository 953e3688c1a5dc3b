using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.Security;
using MobileTime_vNext.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;

using System.Xml;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Client for vendor registration and for the location-based vendor search.
    /// </summary>
    public class VendorStore : BaseViewModel, IVendorStore<Vendor>
    {
        private string Logger;

        /// <summary>
        /// Registers a vendor and returns its new ID. It returns -1 when the service rejects it and
        /// -99999 when there is no response, a 404 or another error status, so callers can tell the
        /// two failures apart.
        /// </summary>
        public async Task<long> CreateVendor(string AuthToken, string Name, double Longitude, double Latitude)
        {
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/RegisterVendor";

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            // The coordinates are formatted in the invariant culture, so the service gets '.'
            // decimals whatever the device's culture.
            var values = new Dictionary<string, string>
                            {
                                { "Name", Name },
                                { "Latitude", Latitude.ToString(CultureInfo.InvariantCulture) }, //we have to pass as string as the REST service will not accept numbers as part of HTMLcontent
                                { "Longitude", Longitude.ToString(CultureInfo.InvariantCulture) }
                            };

            var content = new FormUrlEncodedContent(values);
            using var response = await httpClient.PostAsync(requestUrl, content);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            if ((response != null) && response.IsSuccessStatusCode)
            {
                var T = await response.Content.ReadAsStringAsync();
                doc.LoadXml(T);

                if (doc.GetElementsByTagName("string")[0].InnerText != "-1")
                {
                    // The ID is parsed as a double first, so a reply like "42.0" still converts;
                    // the fraction is truncated.
                    return (Int64)Convert.ToDouble(doc.GetElementsByTagName("string")[0].InnerText);
                }
                else
                {
                    return -1;
                }
            }
            else //Serious error, the service is not available!
            {
                return -99999;
            }
        }

        /// <summary>
        /// Searches vendors by name near the given point. The filter is escaped into its URL path
        /// segment and the coordinates are formatted in the invariant culture.
        /// </summary>
        public async Task<List<Vendor>> GetVendors(string AuthToken, string filter, double Longitude, double Latitude)
        {
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/FilterVendorListByName/" + Uri.EscapeDataString(filter) + "/" + Longitude.ToString(CultureInfo.InvariantCulture) + "/" + Latitude.ToString(CultureInfo.InvariantCulture);

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            using var response = await httpClient.GetAsync(requestUrl);

            List<Vendor> L = new List<Vendor>();

            if ((response != null) && (response.StatusCode) != System.Net.HttpStatusCode.NotFound) //Valid HTTP response
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(content);
                    if (Dataset.Tables[0].Rows.Count > 0)
                    {
                        // Columns are read by position, in this order: ID, name, created,
                        // modified, longitude, latitude and distance in miles. The direct casts
                        // need exact types, for example DateTime and not String.
                        foreach (DataRow R in Dataset.Tables[0].Rows)
                        {
                            Vendor vendor = new Vendor
                            {
                                NameID = Convert.ToInt32(R.ItemArray.GetValue(0)),
                                Name = (String)R.ItemArray.GetValue(1),
                                DateCreated = (DateTime)R.ItemArray.GetValue(2),
                                DateModified = (DateTime)R.ItemArray.GetValue(3),
                                Longitude = (double)R.ItemArray.GetValue(4),
                                Latitude = (double)R.ItemArray.GetValue(5),
                                MiFromCurrent = (double)R.ItemArray.GetValue(6)
                            };
                            // Then, when the service sends them, the relation type, the customer of a
                            // customer's contact and the bypass flag.
                            if (R.ItemArray.Length > 9)
                            {
                                vendor.RelationType = (String)R.ItemArray.GetValue(7);
                                vendor.apCustomerId = Convert.ToInt32(R.ItemArray.GetValue(8));
                                vendor.byPass = Convert.ToBoolean(R.ItemArray.GetValue(9));
                            }
                           
                            L.Add(vendor);
                        }
                    }
                    // Unlike the vehicle list, an empty result gives an empty list, and null only
                    // on failure.
                    return L;
                }
                else
                {
                    return null;
                }
            }
            else //Serious error, the service is not available!
            {
                return null;
            }
        }
    }
}
