/*
 * Searches the time service for jobs by customer, project id and description, and posts a
 * customer's coordinates to it. GetJobsAsync infers a DataSet from the XML reply and maps each row
 * of its first table to a Job. CreateLocationAsync reads a single True/False text instead. Both
 * catch every exception, record its message in Messages and return false or an empty list, so only
 * that message tells a failure apart from an empty result. GetJobs and CreateLocation block on the
 * async versions through .Result.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
    public class JobStore : BaseViewModel, IJobStore<Job>
    {
      string Logger;
		/// <summary>
		/// Android and iOS get their own tags; every other platform gets the WP tag.
		/// </summary>
		public JobStore ()
		{
			
				if (Device.RuntimePlatform == Device.Android)
				{
					Logger = "MobileTime_vNext_Android";
				}

				else if (Device.RuntimePlatform == Device.iOS)
				{
					Logger = "MobileTime_vNext_iOS";
				}
				else
				{
					Logger = "MobileTime_vNext_WP";
				}
			
		}
        public async Task<bool> CreateLocationAsync(string AuthToken, string Customer, double Lng, double Lat)
        {
            try
            {
                using HttpClient myClient = new HttpClient();

                // The location goes to the AddBatchApproval operation, with the customer text sent
                // as projectName.
                var timeappUrl = App.MobileTimeSvc + "AddBatchApproval";

                var parameters = new Dictionary<string, string>();

                parameters.Add("authtoken", AuthToken);
                parameters.Add("projectName", Customer);
                // Coordinates are sent in the invariant culture ('.' decimals) on every device.
                parameters.Add("lng", Lng.ToString(CultureInfo.InvariantCulture));
                parameters.Add("lat", Lat.ToString(CultureInfo.InvariantCulture));
                
                var formContent = new FormUrlEncodedContent(parameters);
                using var postResponse = await myClient.PostAsync(timeappUrl, formContent);

                var postResult = await postResponse.Content.ReadAsStringAsync();
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// A reply reading "True" or "true" gives true. Text containing "error" is thrown,
				// other text fails Convert.ToBoolean, and the catch below turns both into false.
				if (postResult != null)
					doc.LoadXml(postResult);

				//*** Load Values from XML ***
				string svcMsg = doc.InnerText;
				//*** Return Error Message ***
				if (svcMsg.Contains("error"))
					throw new System.Exception(svcMsg);
				else
					return Convert.ToBoolean(svcMsg);
            }
            catch (Exception ex)
            {
                // ErrorMessage keeps the latest failure text, and the debug entry is tagged with
                // the service operation name.
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage("AddBatchApproval", ex.Message);
                return false;
            }
        }

		public async Task<List<Job>> GetJobsAsync(string AuthCode, string Customer, string ProjectID, string Description)
		{
            try
            {
				// All four filter values are forwarded to GetCustomerSearch; no filtering happens
				// on the device.
				var timetaskUrl = App.MobileTimeSvc + "GetCustomerSearch"; //Local

				using HttpClient myClient = new HttpClient();

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthCode);
				parameters.Add("customer", Customer);
				parameters.Add("projectid", ProjectID);
				parameters.Add("name", Description);


				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(timetaskUrl, formContent);





				var postResult = await postResponse.Content.ReadAsStringAsync();
				//*** Load XML ***

                var myDataSet = new DataSet();

                // DataSet.ReadXml infers tables from the reply; a reply with no row elements
                // leaves Tables empty, which gives an empty list.
                var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(postResult));

                // ReadXml names the columns after the child elements of each row, so every name
                // read below must appear in the reply.
                myDataSet.ReadXml(xmlReader);

                var jobList = new List<Job>();

                if (myDataSet.Tables.Count > 0)
                {

                    // Only the first inferred table is mapped, and any further tables are ignored.
                    foreach (DataRow newrow in myDataSet.Tables[0].Rows)
                    {

                        // A missing column throws ArgumentException, and an absent ProjectID or
                        // cust_key arrives as DBNull, which fails Convert.ToInt32. Either way the
                        // catch runs, so one bad row discards the whole list. ADD_DATE is kept as
                        // the reply's text, not parsed.
                        var newJob = new Job()
                        {
                            ID = Convert.ToInt32(newrow["ProjectID"]),
                            ShortDescription = newrow["Description"].ToString(),
                            ADDRESS1 = newrow["Address_1"].ToString(),
                            ADDRESS2 = newrow["Address_2"].ToString(),
                            ADDRESS3 = newrow["Address_3"].ToString(),
                            ADDRESS4 = newrow["Address_4"].ToString(),
                            CITY = newrow["City"].ToString(),
                            STATE = newrow["State"].ToString(),
                            ADD_BY = newrow["ADD_BY"].ToString(),
                            ADD_DATE = newrow["ADD_DATE"].ToString(),
                            Name = newrow["Cust_Name"].ToString(),
                            CUSTOMER = newrow["customer"].ToString(),
                            EMAIL = newrow["email"].ToString(),
                            NOTES = newrow["notes"].ToString(),
                            ZIP = newrow["Zip"].ToString(),
                            CustomerId = Convert.ToInt32(newrow["cust_key"])

                        };

                        jobList.Add(newJob);
                    }
                }

                return jobList;
            }
            catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("GetCustomerListAsync", ex.Message);
                // Failure returns a new empty list, the same shape as a search with no matches.
                return new List<Job>();
			}
		}
        
        /// <summary>
        /// .Result blocks the calling thread until the post completes. GetJobsAsync catches
        /// everything, so this yields the list rather than throwing.
        /// </summary>
        public List<Job> GetJobs(string AuthCode, string Customer, string ProjectID, string Description) => GetJobsAsync(AuthCode, Customer, ProjectID, Description).Result;
        public bool CreateLocation(string AuthToken, string Customer, double Lng, double Lat) => CreateLocationAsync(AuthToken, Customer, Lng, Lat).Result;
    }
}
