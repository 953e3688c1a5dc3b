/*
 * Fetches punch-in status rows from the time service for the user's current position and maps them
 * to UserStatus objects. GetPunchinStatusAsync posts the auth token and coordinates, infers a
 * DataSet from the XML reply, and converts every row of the first table, parsing its numbers,
 * dates and weekly hours. Any failure is recorded in Messages and gives null. GetPunchinStatus
 * blocks on the same call, and GetPunchinStatusAsyncTest returns its task unchanged.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
    public class UserStatusStore : BaseViewModel, IUserStatusStore<UserStatus>
    {
        string Logger;
		public UserStatusStore ()
		{
			// Android and iOS get their own tags; every other platform gets the WP tag.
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


        public async Task<List<UserStatus>> GetPunchinStatusAsync(string AuthToken,double Lng,double Lat)
        {
            
			try {
				var timetaskUrl = App.MobileTimeSvc + "GetUserStatus"; //Local

				using HttpClient myClient = new HttpClient();


				var parameters = new Dictionary<string, string>();



				parameters.Add("authtoken", AuthToken);

				// Coordinates are sent in the invariant culture ('.' decimals) on every device.
				parameters.Add("lng", Lng.ToString(CultureInfo.InvariantCulture));

				parameters.Add("lat", Lat.ToString(CultureInfo.InvariantCulture));

				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(timetaskUrl, formContent);



				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***

				var myDataSet = new DataSet();

				var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(postResult));

				myDataSet.ReadXml(xmlReader);

				var tskList = new List<UserStatus>();

				// If ReadXml infers no table, Tables[0] throws IndexOutOfRangeException, so that
				// reply returns null through the catch rather than an empty list.
				if (myDataSet.Tables[0] != null)
				{
					foreach (DataRow newrow in myDataSet.Tables[0].Rows)
					{
						// Dates go through Convert.ToDateTime with the current culture, while
						// WeeklyHoursWorked uses the invariant culture, so "37.5" gives 37.5 on
						// every device. A single row with a missing column, or an empty numeric or
						// date field, throws and discards the whole list.
						var newtask = new UserStatus()
						{
							Customer = newrow["CUst_Name"].ToString(),
							Name = newrow["Name"].ToString(),
							Extension = newrow["Extension"].ToString(),
							CellPhone = newrow["CellPhone"].ToString(),
							Division = newrow["Division"].ToString(),
							WorkStatus = Convert.ToInt32(newrow["WorkStatus"]),
							StatusDateTime = Convert.ToDateTime(newrow["StatusDateTime"]),
							TaskID = Convert.ToInt32(newrow["TaskID"]),
							TaskDescription = newrow["TaskDescription"].ToString(),
							TaskPunchInDateTime = Convert.ToDateTime(newrow["TaskPunchInDateTime"]),
							PunchedInMinutes = Convert.ToInt32(newrow["PunchedInMinutes"]),
							WeeklyHoursWorked = Convert.ToDecimal(newrow["WeeklyHoursWorked"], CultureInfo.InvariantCulture)

						};

						tskList.Add(newtask);
					}
				}

				return tskList;
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("GetUserStatusAsync", ex.Message);
				return null;
			}
        }

        /// <summary>
        /// .Result blocks the caller until the post ends. The async method catches everything, so
        /// this returns the list or null.
        /// </summary>
        public List<UserStatus> GetPunchinStatus(string AuthToken, double Lng, double Lat) => GetPunchinStatusAsync(AuthToken, Lng, Lat).Result;
        public Task<List<UserStatus>> GetPunchinStatusAsyncTest(string AuthToken, double Lng, double Lat) => GetPunchinStatusAsync(AuthToken, Lng, Lat);
    }
}
