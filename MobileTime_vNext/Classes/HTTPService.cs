using System;
using System.Data;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MobileTime_vNext
{
    /// <summary>
    /// Reads the REST service's controllers with the signed-in user's bearer token.
    /// </summary>
    public class HTTPService
    {
        /// <summary>
        /// GETs the address and reads the JSON reply as the given type: a DataTable from its array
        /// of rows, an object from its first row. Null when the service does not answer 200 or
        /// sends no row.
        /// </summary>
        public async Task<object> GetData(Type type, string uri)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.AuthToken);

            var response = await httpClient.GetAsync(uri);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                return null;
            var reply = JToken.Parse(await response.Content.ReadAsStringAsync());
            if (reply is JArray rows && type != typeof(DataTable))
                reply = rows.FirstOrDefault();
            return reply?.ToObject(type);
        }
    }

    public static class CommonUtilities
    {
        /// <summary>
        /// The REST controller of a model, named after it: {RestUrl}/Customer, {RestUrl}/Vehicle.
        /// </summary>
        public static string GetApiController<T>() => Constants.RestUrl + "/" + typeof(T).Name;

        /// <summary>
        /// Copies each column of the row into the model's member of the same name (any case);
        /// a column named <paramref name="column"/> goes to <paramref name="member"/>.
        /// </summary>
        public static void ParseDataRow(DataRow row, object model, string column = null, string member = null)
        {
            foreach (DataColumn c in row.Table.Columns)
            {
                var property = model.GetType().GetProperty(c.ColumnName == column ? member : c.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && row[c] != DBNull.Value)
                    property.SetValue(model, Convert.ChangeType(row[c], property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
