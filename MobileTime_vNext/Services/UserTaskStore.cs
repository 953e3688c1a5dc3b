/*
 * Sends task requests to the web service and turns its XML replies into values or lists: adding a
 * task, posting a task status, reading a task's materials and reading the tasks for a date. Each
 * method creates its own HttpClient and posts authtoken plus its own form fields to
 * App.MobileTimeSvc followed by an action name. The single-value methods load the reply into
 * XmlDocument and read InnerText. The list methods let DataSet.ReadXml infer tables and map rows
 * by column name. Exceptions raised inside each try are stored in Messages.Instance.ErrorMessage,
 * logged under an action label, and turned into 0, false or null.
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
    /// <summary>
    /// Service client for tasks, task status and task materials.
    /// </summary>
    public class UserTaskStore : BaseViewModel, IUserTaskStore
    {
        string Logger;
		public UserTaskStore ()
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
				// Any platform other than Android and iOS, UWP included, takes this branch.
				Logger = "MobileTime_vNext_WP";
			}
		}

        /// <summary>
        /// Returns the new task id, or 0 on any failure; the id is parsed as Int32 though the
        /// project id is long.
        /// </summary>
        public async Task<int> CreateTaskAsync(string AuthToken, 
                                            long ProjectID, 
                                            string Description)
        {
            using HttpClient myClient = new HttpClient();

			// The client is declared before the try, so it is disposed when the method returns,
			// whether or not the catch ran.
			try{
				var addtaskUrl = App.MobileTimeSvc  + "AddTask"; //Local

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);
				parameters.Add("projectid", ProjectID.ToString());
				parameters.Add("description", Description);

				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(addtaskUrl, formContent);

				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				if (postResult != null)
					doc.LoadXml(postResult);


				// InnerText joins all text in the reply, so a reply like <int>42</int> gives "42".
				// The "error" check is case-sensitive, so a reply such as "Error: ..." skips the
				// throw, Convert.ToInt32 then throws FormatException, and the catch still returns
				// 0.
				string svcMsg = doc.InnerText;
				//*** Return Error Message ***
				if (svcMsg.Contains("error"))
					throw new System.Exception(svcMsg);
				else
					return Convert.ToInt32(svcMsg);
			}
			catch(Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("AddUserTask", ex.Message);
				// 0 is the failure value, so callers cannot tell it apart from a real task id of
				// 0.
				return 0;
			}
        }

        /// <summary>
        /// Returns false on failure or on a false reply; failures are reported through Messages.
        /// </summary>
        public async Task<bool> DeleteTasksAsync(string AuthToken, 
                                                  int ID)
        {
			try
			{
				using HttpClient myClient = new HttpClient();

				//Read addr from properties
				var addTaskStatusUrl = App.MobileTimeSvc + "AddTaskStatus";

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);
				// Only the token and the task id are sent. No status value is posted with the
				// AddTaskStatus action from here.
				parameters.Add("id", ID.ToString());


				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(addTaskStatusUrl, formContent);


				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				// Convert.ToBoolean accepts "True" or "False" in any case, with surrounding
				// whitespace allowed. A reply of "1" or any other text throws, and the method
				// returns false.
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
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("AddUserTaskStatus", ex.Message);
				// False covers both a False reply and any exception. Only an exception changes
				// Messages.Instance.ErrorMessage.
				return false;
			}
        }

        /// <summary>
        /// Reads every table in the reply and returns null on any failure.
        /// </summary>
        public async Task<List<Material>> GetMaterialsByTaskAsync(string AuthToken, int TaskID)
        {
			try
			{
				var timeTaskMaterialUrl = App.MobileTimeSvc + "GetTaskDetails"; //Local

				using HttpClient myClient = new HttpClient();

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);
				parameters.Add("taskid", TaskID.ToString());


				var formContent = new FormUrlEncodedContent(parameters);

				using var postResponse = await myClient.PostAsync(timeTaskMaterialUrl, formContent);

				var postResult = await postResponse.Content.ReadAsStringAsync();
				//*** Load XML ***

				var myDataSet = new DataSet();

				// Without a schema, ReadXml infers one table for each repeated element type. Every
				// inferred table is walked below, so rows in all of them must carry the material
				// columns.
				var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(postResult));

				myDataSet.ReadXml(xmlReader);

				// cntItem is the row index within the current table; it starts again at 0 for each
				// table.
				int cntItem = 0;

				var materialList = new List<Material>();

				// For example, two inferred tables with 3 and 2 rows give 5 materials, with
				// cntItem running 0, 1, 2 and then 0, 1.
				for (int k = 0; k < myDataSet.Tables.Count; k++ )
				{
					if (myDataSet.Tables[k] != null)
					{
						cntItem = 0;
						foreach (DataRow newrow in myDataSet.Tables[k].Rows)
						{

							// Always true inside the foreach, so every row is added.
							if (myDataSet.Tables[k].Rows.Count >= 1)
							{
								// Rows[cntItem] is the same row as newrow, because cntItem
								// advances once per row. Decimals are read in the invariant
								// culture, so "12.50" gives 12.5 on every device. A missing column
								// or a non-numeric value throws, and the catch discards the whole
								// list.
								var newMaterial = new Material()
								{
									ITEM_NBR = Convert.ToInt32(myDataSet.Tables[k].Rows[cntItem]["item_nbr"]),
									DESCRIPTION = myDataSet.Tables[k].Rows[cntItem]["description"].ToString(),
									MATL_TYPE = myDataSet.Tables[k].Rows[cntItem]["Matl_Type"].ToString(),
									SRC_TYPE = myDataSet.Tables[k].Rows[cntItem]["Src_type"].ToString(),
									VEND_NBR = Convert.ToInt32(myDataSet.Tables[k].Rows[cntItem]["Vend_Nbr"]),
									WH_NBR = Convert.ToInt32(myDataSet.Tables[k].Rows[cntItem]["Wh_nbr"]),
									UNIT = myDataSet.Tables[k].Rows[cntItem]["Unit"].ToString(),
									PQTY = Convert.ToDecimal(myDataSet.Tables[k].Rows[cntItem]["PQty"], CultureInfo.InvariantCulture),
									PCOST = Convert.ToDecimal(myDataSet.Tables[k].Rows[cntItem]["PCost"], CultureInfo.InvariantCulture),
									PPRICE = Convert.ToDecimal(myDataSet.Tables[k].Rows[cntItem]["pPrice"], CultureInfo.InvariantCulture),
									tm_type = Convert.ToInt32(myDataSet.Tables[k].Rows[cntItem]["tm_type"])

								};
								materialList.Add(newMaterial);
								cntItem++;
							}
						}
					}
				}
				return materialList;
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("GetTaskMaterialsAsync", ex.Message);
				// Null is returned here, while a valid reply with no rows returns an empty list,
				// so callers must check for both.
				return null;
			}


        }

        /// <summary>
        /// Returns null on any failure; the date is sent as an invariant short date (MM/dd/yyyy).
        /// </summary>
        public async Task<List<UserTask>> SearchTasksAsync(string AuthToken, DateTime SearchDate)
        {
			try
			{
				var timetaskUrl = App.MobileTimeSvc  + "GetTasks"; //Local

				using HttpClient myClient = new HttpClient();

				var parameters = new Dictionary<string, string>();


				parameters.Add("authtoken", AuthToken);
				// Only the date part is sent, as month/day/four-digit year in every culture; the
				// time of day is dropped.
				parameters.Add("date", SearchDate.ToString("d", CultureInfo.InvariantCulture));


				var formContent = new FormUrlEncodedContent(parameters);
				using var postResponse = await myClient.PostAsync(timetaskUrl, formContent);



				var postResult = await postResponse.Content.ReadAsStringAsync();

				//*** Load XML ***

				var myDataSet = new DataSet();

				var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(postResult));

				myDataSet.ReadXml(xmlReader);

				var tskList = new List<UserTask>();

				// Only the first table is read; every column below must be present and parseable.
				if (myDataSet.Tables.Count > 0)
				{
					foreach (DataRow newrow in myDataSet.Tables[0].Rows)
					{
						// Inferred columns hold strings, so Convert.ToDateTime and Convert.ToInt32
						// parse them with the device's current culture. Only TotalHrs is read in
						// the invariant culture. An empty or unparseable value in any listed
						// column throws, and the method returns null.
						var newtask = new UserTask()
						{
							B1 = newrow["B1"].ToString(),
							B2 = newrow["B2"].ToString(),
							B3 = newrow["B3"].ToString(),
							B4 = newrow["B4"].ToString(),
							B5 = newrow["B5"].ToString(),
							B6 = newrow["B6"].ToString(),
							B7 = newrow["B7"].ToString(),
							F1 = newrow["F1"].ToString(),
							F2 = newrow["F2"].ToString(),
							F3 = newrow["F3"].ToString(),
							F4 = newrow["F4"].ToString(),
							F5 = newrow["F5"].ToString(),
							F6 = newrow["F6"].ToString(),
							F7 = newrow["F7"].ToString(),
							LastBegin = Convert.ToDateTime(newrow["LastBegin"]),
							LastEnd = Convert.ToDateTime(newrow["LastEnd"]),
							WorkDone = newrow["notes"].ToString(),
							ADDRESS1 = newrow["Address_1"].ToString(),
							ADDRESS2 = newrow["Address_2"].ToString(),
							ADDRESS3 = newrow["Address_3"].ToString(),
							ADDRESS4 = newrow["Address_4"].ToString(),
							TaskDescription = newrow["Name"].ToString(),
							Customer = newrow["Customer"].ToString(),
							ADD_BY = newrow["add_by"].ToString(),
							ADD_DATE = newrow["Add_Date"].ToString(),
							ProjectId = Convert.ToInt64(newrow["ProjectId"]),
							ID = Convert.ToInt32(newrow["ID"]),
							TaskStatus = Convert.ToInt64(newrow["TaskStatus"]),
							TimeCardID = Convert.ToInt32(newrow["TimeCardID"]),
							StartTime = Convert.ToDateTime(newrow["TimeBegin"]),
							EndTime = Convert.ToDateTime(newrow["TimeEnd"]),
							Total = Convert.ToDouble(newrow["TotalHrs"], CultureInfo.InvariantCulture)

						};

						tskList.Add(newtask);
					}
				}
				return tskList;
			}
			catch (Exception ex)
			{
				Messages.Instance.ErrorMessage = ex.Message;
				Messages.Instance.WriteDebugMessage("GetUserTasksAsync", ex.Message);
				// Null means failure. An empty list means the reply held no task rows.
				return null;
			}

        }
    }
}
