using MobileTime_vNext.Models;
using MobileTime_vNext.Resx;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Service client for the user's current status rows.
    /// </summary>
    public class UserStatusStore : BaseViewModel, IUserStatusStore<UserStatus>
    {
        string Logger;
		public UserStatusStore ()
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


        /// <summary>
        /// Returns null on any failure, including a single bad row.
        /// </summary>
        public async Task<List<UserStatus>> GetUserStatusAsync(string AuthToken,double Lng,double Lat)
        {
            
			try {
				var timetaskUrl = App.MobileTimeSvc + "GetUserStatus"; //Local

				HttpClient myClient = null;


				var parameters = new Dictionary<string, string>();

				myClient = new HttpClient();


				parameters.Add("authtoken", AuthToken);

				// Coordinates use the current culture's decimal separator.
				parameters.Add("lng", Lng.ToString());

				parameters.Add("lat", Lat.ToString());

				var formContent = new FormUrlEncodedContent(parameters);
				var postResponse = await myClient.PostAsync(timetaskUrl, formContent);



				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***

				var myDataSet = new DataSet();

				var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(postResult));

				myDataSet.ReadXml(xmlReader);

				var tskList = new List<UserStatus>();

				// Tables[0] throws rather than returning null when the reply holds no rows, so
				// this ends up in the catch.
				if (myDataSet.Tables[0] != null)
				{
					foreach (DataRow newrow in myDataSet.Tables[0].Rows)
					{
						var newtask = new UserStatus()
						{
							CUST_Name = newrow["CUst_Name"].ToString(),
							TimeCardID = Convert.ToInt32(newrow["TimeCardID"]),
							TimeBegin = Convert.ToDateTime(newrow["TimeBegin"]),
							TimeEnd = Convert.ToDateTime(newrow["TimeEnd"]),
							VACCATHOLDAY = newrow["VAC_CAT_HOLDAY"].ToString(),
							CUST_KEY = Convert.ToInt32(newrow["cust_key"]),
							Total = Convert.ToDouble(newrow["TotalHrs"]),
							GooglePlaces = Convert.ToInt32(newrow["GooglePlaces"])

						};

						tskList.Add(newtask);
					}
				}

				return tskList;
			}
			catch (Exception ex)
			{
				return null;
			}
        }

    }
}
