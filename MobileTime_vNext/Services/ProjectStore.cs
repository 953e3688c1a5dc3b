/*
 * Creates a project for a customer on the time service and returns the id the service assigns.
 * CreateProjectAsync posts the auth token, customer name and description as a form, reads the
 * whole XML reply as text and converts it to a number.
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
    public class ProjectStore : BaseViewModel, IProjectStore
    {
        string Logger;
        /// <summary>
        /// Only Android, iOS and UWP set the tag, through independent ifs; on any other platform
        /// Logger stays null.
        /// </summary>
        public ProjectStore()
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

        /// <summary>
        /// Returns the new project id, or 0 on any failure, including a service error text; the
        /// exception's message goes to Messages.
        /// </summary>
        public async Task<long> CreateProjectAsync(string AuthToken, string CustomerName, string Description)
        {
			try
			{
				var addProjectUrl = App.MobileTimeSvc + "AddProject"; //Local

				using HttpClient myClient = new HttpClient();

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);
				parameters.Add("customer", CustomerName);
				// This key is capitalised, unlike the others, and is posted exactly as written.
				parameters.Add("Description", Description);


				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(addProjectUrl, formContent);

				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// A reply such as <long>17</long> gives InnerText "17" and so id 17. Text
				// containing "error", or anything else that is not a number, ends in the catch
				// below.
				if (postResult != null)
					doc.LoadXml(postResult);

				//*** Load Values from XML ***
				string svcMsg = doc.InnerText;
				//*** Return Error Message ***
				if (svcMsg.Contains("error"))
					throw new System.Exception(svcMsg);
				else
					return Convert.ToInt64(svcMsg);
			}
			catch (Exception ex)
			{
				// The exception text goes both to ErrorMessage and to a debug entry tagged with
				// the operation name.
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("AddProject", ex.Message);
				return 0;
			}
        }
    }
}
