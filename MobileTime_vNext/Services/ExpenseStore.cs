/*
 * Sends expense records and receipt images to the time service as form posts, and turns its XML
 * replies into ids or flags. CreateExpense returns the id the service assigns. UploadExpenseImage
 * takes that id as ExpenseID, so an image can be attached only after its expense exists, and
 * DeleteExpense removes an expense by the same id. Each call opens its own HttpClient, parses the
 * whole reply as one XML document and reads its combined text. None of these methods catches
 * anything, so network, XML and conversion exceptions reach the caller.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
    public class ExpenseStore : BaseViewModel, IExpenseStore<Expense>
    {
        string Logger;
        /// <summary>
        /// Any platform that is neither Android nor iOS falls through to the WP tag.
        /// </summary>
        public ExpenseStore()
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

        public async Task<long> CreateExpense(string PWDToken,
                              long TaskID, 
                              string VendorName, 
                              string VendorInvoiceNbr, 
                              double ReceiptAmt, 
                              double Gallons, int Mileage, int Expensetype)
        {

            // The operation name is joined to App.MobileTimeSvc by plain concatenation, so any
            // separator has to be part of that base address.
            var timetaskUrl = App.MobileTimeSvc + "AddExpense"; //Local

            using HttpClient myClient = new HttpClient();

            var parameters = new Dictionary<string, string>();


            // The keys are the form field names as posted, with their casing (vendorInvoiceNbr,
            // for instance) sent exactly as written.
            parameters.Add("authtoken", PWDToken);
            parameters.Add("taskid", TaskID.ToString());
            parameters.Add("vendorname", VendorName);
            parameters.Add("vendorInvoiceNbr", VendorInvoiceNbr);
            // Doubles are formatted with the invariant culture, so the service gets "12.5" on every
            // device, whatever its decimal separator.
            parameters.Add("receiptamt", ReceiptAmt.ToString(CultureInfo.InvariantCulture));
            parameters.Add("gallons", Gallons.ToString(CultureInfo.InvariantCulture));
            parameters.Add("mileage", Mileage.ToString());
            parameters.Add("expensetype", Expensetype.ToString());

            // FormUrlEncodedContent escapes each value, so spaces or '&' in a vendor name or
            // invoice number arrive intact.
            var formContent = new FormUrlEncodedContent(parameters);
            using var postResponse = await myClient.PostAsync(timetaskUrl, formContent);

            var postResult = await postResponse.Content.ReadAsStringAsync();

            //*** Load XML ***
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTD or external entity references in the reply are not fetched.
            doc.XmlResolver = null;
            // An empty or non-XML reply makes LoadXml throw XmlException, which propagates to the
            // caller.
            if (postResult != null)
                doc.LoadXml(postResult);

            // InnerText joins all text in the document, so a reply such as <long>42</long> yields
            // "42", which becomes 42. Text holding lowercase "error" is thrown as the exception
            // message, and any other non-numeric text makes Convert.ToInt64 throw FormatException.
            string svcMsg = doc.InnerText;
            //*** Return Error Message ***
            if (svcMsg.Contains("error"))
                throw new System.Exception(svcMsg);
            else
                return Convert.ToInt64(svcMsg);
        }

        public async Task<bool> UploadExpenseImage(string PWDToken, byte[] ExpenseImage, long ExpenseID)
        {

            var timetaskUrl = App.MobileTimeSvc + "AddExpenseImage"; //Local

            using HttpClient myClient = new HttpClient();

            var parameters = new Dictionary<string, string>();


            parameters.Add("authtoken", PWDToken);
            parameters.Add("expenseID", ExpenseID.ToString());
            // The bytes travel as Base64 text inside the form, so 1500 image bytes become 2000
            // characters before URL encoding. A null array throws ArgumentNullException before any
            // request is sent.
            parameters.Add("expenseimage", Convert.ToBase64String(ExpenseImage));

            var formContent = new FormUrlEncodedContent(parameters);
            using var postResponse = await myClient.PostAsync(timetaskUrl, formContent);

            var postResult = await postResponse.Content.ReadAsStringAsync();
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			if (postResult != null)
				doc.LoadXml(postResult);
			//*** Load Values from XML ***
			string svcMsg = doc.InnerText;
			// The reply text must read "True" or "False" in any casing. Anything else, including a
			// service error message, makes Convert.ToBoolean throw FormatException.
			return Convert.ToBoolean(svcMsg);
        }

        /// <summary>
        /// Returns the deleted expense's id; as in CreateExpense, failures reach the caller.
        /// </summary>
        public async Task<long> DeleteExpense(string PWDToken, long ExpenseID)
        {
            var parameters = new Dictionary<string, string> { { "authtoken", PWDToken }, { "expenseID", ExpenseID.ToString() } };
            using HttpClient myClient = new HttpClient();
            using var postResponse = await myClient.PostAsync(App.MobileTimeSvc + "DeleteExpense", new FormUrlEncodedContent(parameters));
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // The reply text is parsed straight away, so an empty or non-XML reply throws
            // XmlException to the caller.
            doc.LoadXml(await postResponse.Content.ReadAsStringAsync());
            string svcMsg = doc.InnerText;
            if (svcMsg.Contains("error"))
                throw new System.Exception(svcMsg);
            return Convert.ToInt64(svcMsg);
        }
    }
}
