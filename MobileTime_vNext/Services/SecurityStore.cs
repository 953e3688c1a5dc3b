/*
 * Signs a user in with the time service and keeps per-provider credentials in the app's persisted
 * properties. GetTokenAsync posts a user name and password to Login and returns the reply text as
 * the token. GetPunchinTimeResultAsync asks CheckLastLog for the last punch-in time. Both return
 * null on any failure after recording it in Messages. The credential methods share one storage
 * format, a JSON string dictionary under the provider name, which AddOrUpdateCredential reads
 * through GetCredentials and writes back through SaveCredentials.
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
using Newtonsoft.Json;

namespace MobileTime_vNext.Services
{
    public class SecurityStore : BaseViewModel, ISecurityStore
    {
        string Logger;
        /// <summary>
        /// Only Android, iOS and UWP set the tag; on any other platform Logger stays null.
        /// </summary>
        public SecurityStore()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Logger = "MobileTime_vNext_Android";
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                Logger = "MobileTime_vNext_iOS";
            }
            if (Device.RuntimePlatform == Device.UWP)
            {
                Logger = "MobileTime_vNext_UWP";
            }
        }

		public async Task<DateTime?> GetPunchinTimeResultAsync(string AuthToken)
		{
			try {
				using HttpClient myClient = new HttpClient();

				var checkLastLogUrl = App.MobileTimeSvc + "CheckLastLog";

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);


				var formContent = new FormUrlEncodedContent(parameters);
				var postResponse = await myClient.PostAsync(checkLastLogUrl, formContent);

				var postResult = await postResponse.Content.ReadAsStringAsync();
				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// Convert.ToDateTime below parses with the device's current culture, so the same
				// reply text can give different times on devices with different settings. Text
				// that does not parse ends in the catch and gives null.
				if (postResult != null)
					doc.LoadXml(postResult);

				//*** Load Values from XML ***
				string svcMsg = doc.InnerText;
				//*** Return Error Message ***
				if (svcMsg.Contains("error"))
					throw new System.Exception(svcMsg);
				else
					return Convert.ToDateTime(svcMsg);
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("CheckLastLog", ex.Message);
				return null;
			}
		}

		public async Task<string> GetTokenAsync(string UserName, string Password)
        {
			try
			{
				using HttpClient myClient = new HttpClient();

				//Read addr from properties
				var loginUrl = App.MobileTimeSvc + "Login";

				var parameters = new Dictionary<string, string>();


				parameters.Add("username", UserName);
				parameters.Add("password", Password);

				var formContent = new FormUrlEncodedContent(parameters);
				var postResponse = await myClient.PostAsync(loginUrl, formContent);


				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// The token is the reply's whole text. Any reply containing lowercase "error" is
				// treated as a failed login.
				if (postResult != null)
					doc.LoadXml(postResult);

				//*** Load Values from XML ***
				string svcMsg = doc.InnerText;
				//*** Return Error Message ***
				if (svcMsg.Contains("error"))
					throw new System.Exception(svcMsg);
				else
					return svcMsg;
			}
			catch(Exception ex)
			{
				//*** Return Error Message ***
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("Login", ex.Message);
				return null;
			}


        }
            /// <summary>
            /// .Result blocks until the login post ends. GetTokenAsync never throws, so this yields
            /// the token or null.
            /// </summary>
            public string GetToken(string UserName, string Password) => GetTokenAsync(UserName, Password).Result;

        /// <summary>
        /// Credentials live in the app's properties under ProviderName, as a JSON dictionary.
        /// </summary>
        public int SaveCredentials(string UserName, string ProviderName, IDictionary<string, string> Data)
        {
            // Copying leaves the caller's dictionary untouched, and the UserName argument
            // overwrites any UserName key already in Data.
            var all = new Dictionary<string, string>(Data) { ["UserName"] = UserName };
            Application.Current.Properties[ProviderName] = JsonConvert.SerializeObject(all);
            // Wait blocks until the properties are saved, so the values are stored by the time the
            // method returns 1.
            Application.Current.SavePropertiesAsync().Wait();
            return 1;
        }

        public int AddOrUpdateCredential(string UserName, string ProviderName, string key, string value)
        {
            // Read-modify-write: earlier entries are kept, the key replaces any previous value,
            // and a provider with nothing stored starts from an empty dictionary.
            var all = GetCredentials(ProviderName);
            all[key] = value;
            return SaveCredentials(UserName, ProviderName, all);
        }

        public int ClearCredentials(string ProviderName)
        {
            // Returns 0 without saving when nothing is stored under ProviderName.
            if (!Application.Current.Properties.Remove(ProviderName))
                return 0;
            Application.Current.SavePropertiesAsync().Wait();
            return 1;
        }

        public IDictionary<string, string> GetCredentials(string ProviderName)
        {
            // A missing entry gives a new empty dictionary, which is not stored until
            // SaveCredentials runs. A stored value that is not a string fails the cast.
            return Application.Current.Properties.TryGetValue(ProviderName, out object json)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>((string)json)
                : new Dictionary<string, string>();
        }
    }
}
