/*
 * Fetches assets and asset types from the time service and posts asset location changes to it.
 * Each call builds a form of named fields, starting with the auth token, and posts it to
 * App.MobileTimeSvc plus a service method name. The two list readers share PostForTable, which
 * parses the reply as a DataSet and returns its first table; each reader then maps that table row
 * by row. The update reads a single text value from an XML reply instead. Every public method
 * catches its own exceptions, sets Messages.Instance.ErrorMessage, writes a debug line tagged with
 * the service method, and returns what it has.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using Newtonsoft.Json;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Asset data access through the time service; failures are reported through Messages and
    /// turned into an empty list or false.
    /// </summary>
    public class AssetStore : BaseViewModel, IAssetStore
    {
        private string Logger = "AssetStore";

        /// <summary>
        /// The assets of the asset type given (its id or name); an empty list on any failure.
        /// </summary>
        public async Task<List<Asset>> ReturnAssets(string PWDToken, string AssetType = null)
        {
            // Created before the try so the catch can still return it; rows mapped before an
            // exception stay in the list, so a bad row midway gives a partial list rather than an
            // empty one.
            List<Asset> Assets = new List<Asset>();
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("authtoken", PWDToken);
                // A null AssetType goes out as an empty form field.
                parameters.Add("assettype", AssetType);

                foreach (DataRow newrow in (await PostForTable("GetAssets", parameters)).Rows)
                {
                    // Convert.ToInt32 throws on a DBNull or non-numeric cell, which ends the loop
                    // and jumps to the catch.
                    Assets.Add(new Asset()
                    {
                        ID = Convert.ToInt32(newrow["ID"]),
                        Description = newrow["Description"].ToString(),
                        Customer = newrow["Customer"].ToString(),
                        Location = newrow["Location"].ToString(),
                        TaskDescription = newrow["TaskDescription"].ToString(),
                        TaskID = Convert.ToInt32(newrow["TaskID"])
                    });
                }
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage("GetAssets", ex.Message);
            }
            return Assets;
        }

        /// <summary>
        /// Same shape as ReturnAssets: the first reply table is mapped to Id and Name pairs, and a
        /// failure leaves an empty or partial list.
        /// </summary>
        public async Task<List<AssetType>> ReturnAssetTypes(string PWDToken)
        {
            List<AssetType> AssetTypes = new List<AssetType>();
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("authtoken", PWDToken);

                foreach (DataRow newrow in (await PostForTable("GetAssetTypes", parameters)).Rows)
                {
                    AssetTypes.Add(new AssetType() { Id = Convert.ToInt32(newrow["Id"]), Name = newrow["Name"].ToString() });
                }
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage("GetAssetTypes", ex.Message);
            }
            return AssetTypes;
        }

        /// <summary>
        /// Zero or null arguments mean not set; false when the service refuses or fails.
        /// </summary>
        public async Task<bool> UpdateAssetLocation(string PWDToken,long ID=0 ,long CustomerID =0, string Location= null ,long JobID = 0)
        {
            try
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("authtoken", PWDToken);
                parameters.Add("id", ID.ToString());
                parameters.Add("customerid", CustomerID.ToString());
                parameters.Add("location", Location);
                parameters.Add("jobid", JobID.ToString());

                using var client = new HttpClient();
                var postResponse = await client.PostAsync(App.MobileTimeSvc + "UpdateAsset", new FormUrlEncodedContent(parameters));
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching any external DTD or entity the
                // reply names.
                doc.XmlResolver = null;
                // The HTTP status isn't checked; whatever body comes back is parsed, and a body
                // that isn't XML throws XmlException into the catch.
                doc.LoadXml(await postResponse.Content.ReadAsStringAsync());

                string svcMsg = doc.InnerText;
                // The check is case-sensitive; a message holding "error" is rethrown so its text
                // reaches ErrorMessage unchanged.
                if (svcMsg.Contains("error"))
                    throw new System.Exception(svcMsg);
                // Boolean parsing ignores case and surrounding spaces, so " True " gives true; any
                // other text throws FormatException, and the method then returns false.
                return Convert.ToBoolean(svcMsg);
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage("UpdateAsset", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Posts the form to the time service and reads the first table of its DataSet reply.
        /// </summary>
        async Task<DataTable> PostForTable(string name, Dictionary<string, string> parameters)
        {
            using var client = new HttpClient();
            var postResponse = await client.PostAsync(App.MobileTimeSvc + name, new FormUrlEncodedContent(parameters));
            var postResult = await postResponse.Content.ReadAsStringAsync();
            var myDataSet = new DataSet();
            // ReadXml infers the schema from the reply, so every cell arrives as a string and the
            // callers convert it.
            myDataSet.ReadXml(System.Xml.XmlReader.Create(new System.IO.StringReader(postResult)));
            // A reply that yields no tables makes Tables[0] throw; the callers catch that and
            // return their list.
            return myDataSet.Tables[0];
        }
    }


}
