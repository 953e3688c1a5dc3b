/*
 * Reads colleagues' availability from the server at App.RALNODORSERVERPATH and posts a
 * subscriber's details back. Each call builds its own HttpClient with a JSON Accept header and a
 * bearer token, sends the request, and reads a JSON reply as a DataSet whose first table holds
 * contacts. Every row is turned into a Contact by column position, 0 to 7, with the last column
 * choosing the dot image. A missing reply, a non-OK status or an empty table all give null, so
 * callers get either a filled result or null.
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

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Client for colleagues' chat availability. It uses the app-wide token from Constants rather
    /// than one passed in.
    /// </summary>
    public class RalnoDorStore : BaseViewModel, IRalnoDorStore<Contact>
	{
        private string Logger;

        /// <summary>
        /// The endpoint path and ordering both come from Constants.GetRalnoDorWithOrderString for
        /// the given contact.
        /// </summary>
        public async Task<List<Contact>> GetPhoneBook(Contact contact)
        {
            // Both "/GetMobileTimeData/" and "/" are added, so the URL has a doubled slash before
            // the segment from Constants.GetRalnoDorWithOrderString; a segment "X" gives
            // ".../GetMobileTimeData//X".
            string requestUrl = App.RALNODORSERVERPATH + "/GetMobileTimeData/" + "/" + Constants.GetRalnoDorWithOrderString(contact);

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            // The token is read from Constants.AuthToken on each call, so a token replaced there
            // is used by the next request.
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MobileTime_vNext.Constants.AuthToken);

            // A network failure comes out of GetAsync as an exception to the caller; only a reply
            // with a status reaches the checks below.
            using var response = await httpClient.GetAsync(requestUrl);

            List<Contact> L = new List<Contact>();

            // A 404 goes to the last branch; any other non-OK status, such as 500, goes to the
            // inner else.
            if ((response != null) && (response.StatusCode) != System.Net.HttpStatusCode.NotFound)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Unlike UpdateSubscriber there is no table count check, so a reply with no
                    // tables throws at Tables[0] instead of giving null.
                    DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(content);
                    // Returns null when there are no rows, so null means both "nobody" and
                    // "failed".
                    if (Dataset.Tables[0].Rows.Count > 0)
                    {

                        // Column 7 picks the dot: only the exact, case-sensitive text "green"
                        // gives greenDot.png, while "Green", "away" or any other string gives
                        // redDot.png.
                        foreach (DataRow R in Dataset.Tables[0].Rows)
                        {
                            // Columns are read by position. A DBNull in any of the first seven
                            // throws on the cast.
                            Contact newContact = new Contact
                            {
                                PIN = (String)R.ItemArray.GetValue(0),
                                Name = (String)R.ItemArray.GetValue(1),
                                PhoneNumber = (String)R.ItemArray.GetValue(2),
                                Status = (String)R.ItemArray.GetValue(3),
                                Email = (String)R.ItemArray.GetValue(4),
                                StatusChangeTime = (DateTime)R.ItemArray.GetValue(5),
                                TimeZone = (String)R.ItemArray.GetValue(6),
                                ContactAvailabilityImage = ((String)R.ItemArray.GetValue(7) == "green") ? (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("greenDot.png") : (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("redDot.png"),
                            };

                            // Contacts keep the order of the reply rows; none is sorted or dropped
                            // here.
                            L.Add(newContact);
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
        /// Builds the same request as GetPhoneBook; the filter is carried only in the contact
        /// passed to the URL builder.
        /// </summary>
        public async Task<List<Contact>> GetSubscriber(Contact contact)
        {
            // The URL, headers and row mapping match GetPhoneBook, so for the same contact both
            // calls send the same request.
            string requestUrl = App.RALNODORSERVERPATH + "/GetMobileTimeData/" + "/" + Constants.GetRalnoDorWithOrderString(contact);

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MobileTime_vNext.Constants.AuthToken);

            using var response = await httpClient.GetAsync(requestUrl);

            List<Contact> L = new List<Contact>();

            // Same status handling as GetPhoneBook: a 404 or no reply goes to the outer else, and
            // other non-OK statuses go to the inner else.
            if ((response != null) && (response.StatusCode) != System.Net.HttpStatusCode.NotFound) //Valid HTTP response
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(content);
                    // Also returns null on zero rows rather than an empty list.
                    if (Dataset.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow R in Dataset.Tables[0].Rows)
                        {
                            Contact newContact = new Contact
                            {
                                PIN = (String)R.ItemArray.GetValue(0),
                                Name = (String)R.ItemArray.GetValue(1),
                                PhoneNumber = (String)R.ItemArray.GetValue(2),
                                Status = (String)R.ItemArray.GetValue(3),
                                Email = (String)R.ItemArray.GetValue(4),
                                StatusChangeTime = (DateTime)R.ItemArray.GetValue(5),
                                TimeZone = (String)R.ItemArray.GetValue(6),
                                ContactAvailabilityImage = ((String)R.ItemArray.GetValue(7) == "green") ? (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("greenDot.png") : (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("redDot.png"),
                            };

                           
                            L.Add(newContact);
                        }
                    }
                    else
                    {
                        return null;
                    }
                    // Reached only after the row loop, since the zero-row branch returns first.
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

        /// <summary>
        /// Sends the contact's details and returns the contact as the service now holds it, or
        /// null when the service does not answer with it.
        /// </summary>
        public async Task<Contact> UpdateSubscriber(Contact contact)
        {
            // The target is fixed, so nothing from the contact is in the URL; its details travel
            // in the form body.
            string requestUrl = App.RALNODORSERVERPATH + "/GetMobileTimeData/" + "/UpdateSubscriber";

            using HttpClient httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", MobileTime_vNext.Constants.AuthToken);

            // Only these six fields are sent; dates, address, company, relation and the image stay
            // on the device.
            var values = new Dictionary<string, string>
                            {
                                { "PIN", contact.PIN },
                                { "Name", contact.Name },
                                { "PhoneNumber", contact.PhoneNumber },
                                { "Status", contact.Status },
                                { "Email", contact.Email },
                                { "TimeZone", contact.TimeZone }
                            };

            using var response = await httpClient.PostAsync(requestUrl, new FormUrlEncodedContent(values));
            // Any status other than 200, including other 2xx codes such as 204, gives null.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                return null;

            DataSet Dataset = JsonConvert.DeserializeObject<DataSet>(await response.Content.ReadAsStringAsync());
            // Checking the table count first lets an empty DataSet give null instead of throwing
            // at Tables[0].
            if (Dataset.Tables.Count == 0 || Dataset.Tables[0].Rows.Count == 0)
                return null;
            // Only the first row is used; any further rows are ignored.
            DataRow R = Dataset.Tables[0].Rows[0];
            // A new object is returned: the contact passed in is left as it was, and the result
            // has myContactId 0.
            return new Contact
            {
                PIN = (String)R.ItemArray.GetValue(0),
                Name = (String)R.ItemArray.GetValue(1),
                PhoneNumber = (String)R.ItemArray.GetValue(2),
                Status = (String)R.ItemArray.GetValue(3),
                Email = (String)R.ItemArray.GetValue(4),
                StatusChangeTime = (DateTime)R.ItemArray.GetValue(5),
                TimeZone = (String)R.ItemArray.GetValue(6),
                ContactAvailabilityImage = ((String)R.ItemArray.GetValue(7) == "green") ? (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("greenDot.png") : (FileImageSource)Xamarin.Forms.FileImageSource.FromFile("redDot.png"),
            };
        }
    }
}
