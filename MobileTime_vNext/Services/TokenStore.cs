/*
 * Obtains an auth token and an application's claim list from the time service. Both methods post a
 * form, load the reply as XML and read the text of a root element named Token. GetUserClaims then
 * parses that text as JSON. Any failure is recorded in Messages and becomes a null result, so null
 * is the only failure signal callers get.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
    public class TokenStore : BaseViewModel, ITokenStore
    {
        string Logger;
        public TokenStore()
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
        public async Task<string> GetAuthHeader(string UserName, string GUID,string Location)
        {
			try
			{
				using HttpClient myClient = new HttpClient();

				var Auth = App.MobileTimeSvc + "Auth";

				var parameters = new Dictionary<string, string>();


				parameters.Add("username", UserName);
				parameters.Add("guid", GUID);
				parameters.Add("location", Location);


				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(Auth, formContent);


				var postResult = await postResponse.Content.ReadAsStringAsync();
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// SelectSingleNode("Token") on the document matches only a root element named
				// Token. Any other root gives null, reading its InnerText then throws
				// NullReferenceException, and the catch turns that into null.
				if (postResult != null)
					doc.LoadXml(postResult);
				//*** Load Values from XML ***
				string svcMsg = doc.SelectSingleNode("Token").InnerText;
				return svcMsg;
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("Auth", ex.Message);
				return null;
			}
        }

        public async Task<List<UserClaim>> GetUserClaims(string application)
        {

			try
			{
				using HttpClient myClient = new HttpClient();

				//Read addr from properties
				var getClaimsUrl = App.MobileTimeSvc + "GetClaims";

				var parameters = new Dictionary<string, string>();


				// Unlike GetAuthHeader, no user data is posted; only the application name is sent.
				parameters.Add("application", application);

				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(getClaimsUrl, formContent);


				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				if (postResult != null)
					doc.LoadXml(postResult);

				//*** Load Values from XML ***
				string svcMsg = doc.SelectSingleNode("Token").InnerText;
				// Text that is not a JSON array of ClaimItem throws or yields no list, and either
				// way ends in the catch and a null result.
				if (svcMsg != null)
				{
					var list = new List<UserClaim>();

					// Each item's Description becomes the claim Type and its Token the claim
					// Value, so {"Description":"role","Token":"admin"} gives Type role and Value
					// admin.
					foreach (ClaimItem item in Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClaimItem>>(svcMsg))
					{
						list.Add(new UserClaim() { Type = item.Description, Value = item.Token });
					}

					return list;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("GetAppClaimsAsync", ex.Message);
				return null;
			}
        }

    }
}
