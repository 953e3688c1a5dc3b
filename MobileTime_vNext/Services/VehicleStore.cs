/*
 * Wraps the REST service's vehicle calls: reading a vehicle's odometer, listing available
 * vehicles, returning a vehicle with its mileage, and renting one against the app's current task.
 * Each call builds its own HttpClient with a JSON Accept header and the caller's token as a Bearer
 * header. GET replies are read as a JSON DataSet whose first table holds the rows. POST replies
 * are read as XML, and their first string element is checked against "-1". Non-success responses
 * come back as 0, null or false, and the last three methods block on the async ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    public class VehicleStore : BaseViewModel, IVehicleStore<Vehicle>
	{
        private string Logger;

        /// <summary>
        /// Returns the Odometer column of the first row of the first table. No rows, a non-OK
        /// status, a 404 or no response all give 0, so a failure and a true reading of 0 look
        /// alike.
        /// </summary>
        public async Task<int> GetVehicleMileageAsync(string AuthToken, int ID)
        {
            // For ID 42 the URL ends in /GetOdometerReading/42.
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/GetOdometerReading/" + ID.ToString();

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            using var response = await httpClient.GetAsync(requestUrl);

            // A 404 or a null response takes the outer else branch, and any other non-OK status
            // takes the inner one; both return 0.
            if ((response != null) && (response.StatusCode) != System.Net.HttpStatusCode.NotFound)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(content);
                    if (Dataset.Tables[0].Rows.Count > 0)
                    {
                        // Convert.ToInt32 accepts whatever type the JSON value was inferred as,
                        // such as Int64, Double or a numeric string. A missing Odometer column
                        // makes Columns return null, and the Ordinal lookup then throws.
                        return Convert.ToInt32(Dataset.Tables[0].Rows[0].ItemArray.GetValue(Dataset.Tables[0].Columns["Odometer"].Ordinal));
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else //Serious error, the service is not available!
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns one Vehicle per row, or null when there are no rows, the status is not OK, it is
        /// 404 or there is no response; it never returns an empty list.
        /// </summary>
        public async Task<List<Vehicle>> GetVehiclesAsync(string AuthToken)
        {
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/GetAvailableVehicles";

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            using var response = await httpClient.GetAsync(requestUrl);

            // The list is created before the status check but is returned only once at least one
            // row has been added to it.
            List<Vehicle> L = new List<Vehicle>();

            if ((response != null) && (response.StatusCode) != System.Net.HttpStatusCode.NotFound)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(content);
                    if (Dataset.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow R in Dataset.Tables[0].Rows)
                        {
                            // All six columns must be present, and Make, Model, Status and User
                            // must hold strings: a JSON null arrives as DBNull, and the direct
                            // string cast throws InvalidCastException.
                            var vehicle = new Vehicle
                            {
                                ID = Convert.ToInt32(R.ItemArray.GetValue(Dataset.Tables[0].Columns["ID"].Ordinal)),
                                Make = (string)R.ItemArray.GetValue(Dataset.Tables[0].Columns["Make"].Ordinal),
                                Model = (string)R.ItemArray.GetValue(Dataset.Tables[0].Columns["Model"].Ordinal),
                                Status = (string)R.ItemArray.GetValue(Dataset.Tables[0].Columns["Status"].Ordinal),
                                User = (string)R.ItemArray.GetValue(Dataset.Tables[0].Columns["User"].Ordinal),
                                Odometer = Convert.ToInt32(R.ItemArray.GetValue(Dataset.Tables[0].Columns["Odometer"].Ordinal))
                            };
                            // Description is derived here rather than read from the row: Make
                            // "Van" and Model "2500" give "Van 2500".
                            vehicle.Description = vehicle.Make + " " + vehicle.Model;

                            L.Add(vehicle);
                        }
                        return L;
                    }
                    else
                    {
                        return null;
                    }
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

        /// <summary>
        /// Returns a vehicle by posting its ID, odometer, location and Reimburse value as form
        /// fields; true means the reply's first string element holds anything but "-1".
        /// </summary>
        public async Task<bool> SaveVehicleMileageAsync(string AuthToken, int ID, string Odometer, string Location, string Reimburse)
        {
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/ReturnVehicle";

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            var values = new Dictionary<string, string>
                            {
                                { "ID", ID.ToString() },
                                { "Odometer", Odometer },
                                { "Location", Location },
                                { "Reimburse", Reimburse }
                            };

            // FormUrlEncodedContent sends the values as application/x-www-form-urlencoded,
            // escaping each one.
            using var content = new FormUrlEncodedContent(values);
            using var response = await httpClient.PostAsync(requestUrl, content);

            if ((response != null) && response.IsSuccessStatusCode)
            {
                // Only a success status is parsed; a 404 or an error status (whose page need not
                // be XML) gives false.
                var T = await response.Content.ReadAsStringAsync();

                XmlDocument doc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching any external DTDs or entities named
                // in the reply.
                doc.XmlResolver = null;
                doc.LoadXml(T);

                // The reply must hold at least one string element, because the indexer yields null
                // otherwise and InnerText then throws. An empty value counts as success.
                if (doc.GetElementsByTagName("string")[0].InnerText != "-1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else //Serious error, the service is not available!
            {
                return false;
            }
        }

        /// <summary>
        /// Checks out a vehicle against the app's current task (App.TaskID). The task ID is
        /// 0 when none is set.
        /// </summary>
        public async Task<bool> SaveVehicleMileagev2Async(string AuthToken, int VehicleID, string StartingOdometer, string EndingOdometer, string Location)
        {

            // Posts to RentVehicle; a non-success status gives false, and the reply is checked as
            // in SaveVehicleMileageAsync.
            string requestUrl = MobileTime_vNext.Constants.RestUrl + "/GetMobileTimeData/" + "/RentVehicle";

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthToken);

            // App.TaskID is read when the call runs, so the task must be set before this method is
            // called.
            var values = new Dictionary<string, string>
                            {
                                { "TaskID", App.TaskID.ToString() },
                                { "VehicleID", VehicleID.ToString() },
                                { "StartingOdometer", StartingOdometer },
                                { "EndingOdometer", EndingOdometer },
                                { "Location", Location }
                            };

            using var content = new FormUrlEncodedContent(values);
            using var response = await httpClient.PostAsync(requestUrl, content);

            if ((response != null) && response.IsSuccessStatusCode)
            {
                var T = await response.Content.ReadAsStringAsync();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(T);

                if (doc.GetElementsByTagName("string")[0].InnerText != "-1")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else //Serious error, the service is not available!
            {
                return false;
            }

        }
        /// <summary>
        /// These three block on the async methods through Result, so a failure inside them surfaces
        /// wrapped in an AggregateException.
        /// </summary>
        public List<Vehicle> GetVehicles(string AuthToken) => GetVehiclesAsync(AuthToken).Result;
        public int GetVehicleMileage(string AuthToken, int ID) => GetVehicleMileageAsync(AuthToken, ID).Result;
        public bool SaveVehicleMileage(string AuthToken, int ID, string Odometer, string Location, string Reimburse) => SaveVehicleMileageAsync(AuthToken, ID, Odometer, Location, Reimburse).Result;
    }
}
