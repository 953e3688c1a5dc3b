using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using Newtonsoft.Json;

namespace MobileTime_vNext
{
    /// <summary>
    /// The expense API (host root; callers append "/api/...") and what its callers share.
    /// </summary>
    public static class MTGeneral
    {
        public static string MT_API_URI => App.OLDSERVERPATH;
        public const bool constIsNotGET = true;
        public static string ErrorMessage = "An error occurred while processing";

        /// <summary>
        /// The expense types of no particular vendor; none when the service can't be reached.
        /// </summary>
        public static ExpenseType[] getExpenseTypes(int checkMaster)
        {
            var dataObject = Task.Run(() => HttpRequestHelper.httpGET(MT_API_URI + "/api/Expense/GetExpenseType/" + App.TaskID + "/null/" + checkMaster + "/null/0", "GET")).Result;
            return dataObject != null && dataObject.Succeeded ? JsonConvert.DeserializeObject<ExpenseType[]>(dataObject.Value.ToString()) : new ExpenseType[0];
        }
    }

    /// <summary>
    /// The expense API's reply: Value holds the result when Succeeded, else Code and Message say why.
    /// </summary>
    public class HttpRequestResult
    {
        public bool Succeeded { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// JSON requests to the expense API with the signed-in token; null when the server can't be reached.
    /// </summary>
    public static class HttpRequestHelper
    {
        public static Task<HttpRequestResult> httpGET(string url, string method) => Send(new HttpRequestMessage(new HttpMethod(method), url));

        public static Task<HttpRequestResult> httpPOST(string url, string json, bool isNotGet) =>
            Send(new HttpRequestMessage(isNotGet ? HttpMethod.Post : HttpMethod.Get, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") });

        static async Task<HttpRequestResult> Send(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", App.AuthToken);
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.SendAsync(request);
                    var body = await response.Content.ReadAsStringAsync();
                    try
                    {
                        return JsonConvert.DeserializeObject<HttpRequestResult>(body);
                    }
                    catch (JsonException)
                    {
                        return new HttpRequestResult { Code = (int)response.StatusCode, Message = body };
                    }
                }
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Codes the expense API uses.
    /// </summary>
    public static class Reference
    {
        public enum ExpenseSourceType { MOBILE = 1 }

        /// <summary>
        /// A vendor's RelationType, upper case.
        /// </summary>
        public static class VendorRelationType
        {
            public const string VENDOR = "VENDOR";
            public const string CUSTOMER_CONTACT = "CUSTOMER_CONTACT";
        }

        /// <summary>
        /// The vendor type whose expense types are asked for; an expense type with the Customer code
        /// is charged to a customer.
        /// </summary>
        public enum VendorType { Vendor = 1, Customer = 2 }
    }

    /// <summary>
    /// The expense page's job field: true opens the job search, false the account codes.
    /// </summary>
    public static class ExpenseSession
    {
        public static bool Job = true;
    }
}
