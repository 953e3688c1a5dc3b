/*
 * Sends clock-in and clock-out punches to the time service, both for tasks and for scheduled time.
 * Each async method builds a form from its arguments, writing nullable times in invariant culture.
 * It then hands the form to PostPunch with the service method name. PostPunch posts the form,
 * reads the reply as XML and turns its text into a long; it reports any exception through Messages
 * and returns 0 in its place. The synchronous methods at the end wrap the async ones and block
 * until their result is ready.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using System.Xml;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Clock punches; each call posts to the time service and returns the time record ID, 0 on failure.
    /// </summary>
    public class ClockStore : BaseViewModel, IClockStore
    {
        private string Logger = "ClockStore";

       


        /// <summary>
        /// Odometer and VehicleID are strings, so no number check happens here.
        /// </summary>
        public async Task<long> PunchInTaskAsync(string AuthToken, DateTime? ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("authtoken", AuthToken);
            // Invariant culture keeps the text the same on every device, with month before day and
            // a 24-hour clock; a null time becomes null and is sent as an empty field.
            parameters.Add("actiondatetime", ActionDateTime?.ToString(CultureInfo.InvariantCulture));
            parameters.Add("taskid", TaskID);
            parameters.Add("customername", customerName);
            parameters.Add("taskdescription", TaskDescription);
            parameters.Add("odometer", Odometer);
            parameters.Add("vehicleid", VehicleID);
            return await PostPunch("ClockIn", parameters);
        }

        /// <summary>
        /// PunchinSource defaults to "iPhone" when a caller leaves it out, whatever the device.
        /// </summary>
        public async Task<long> PunchInTimeAsync(string AuthToken, DateTime? ActionDateTime, string PunchinSource = "iPhone", string LaborCode = null, string Late = null, string NeedsApproval = null, string ShiftStart = null, string ShiftEnd = null)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("authtoken", AuthToken);
            parameters.Add("actiondatetime", ActionDateTime?.ToString(CultureInfo.InvariantCulture));
            parameters.Add("punchinsource", PunchinSource);
            parameters.Add("laborcode", LaborCode);
            parameters.Add("late", Late);
            parameters.Add("needsapproval", NeedsApproval);
            parameters.Add("shiftstart", ShiftStart);
            parameters.Add("shiftend", ShiftEnd);
            return await PostPunch("ClockInScheduled", parameters);
        }

        /// <summary>
        /// TimeID picks the record to close; StartTime and EndTime may be null.
        /// </summary>
        public async Task<long> PunchOutTaskAsync(string AuthToken, string TimeID, DateTime? StartTime, DateTime? EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID, string Materials, string Lunch)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("authtoken", AuthToken);
            parameters.Add("timeid", TimeID);
            // Either time left null is sent as an empty field.
            parameters.Add("starttime", StartTime?.ToString(CultureInfo.InvariantCulture));
            parameters.Add("endtime", EndTime?.ToString(CultureInfo.InvariantCulture));
            parameters.Add("workdone", WorkDone);
            parameters.Add("rate", Rate);
            parameters.Add("completed", Completed);
            parameters.Add("odometer", Odometer);
            parameters.Add("vehicleid", VehicleID);
            parameters.Add("materials", Materials);
            parameters.Add("lunch", Lunch);
            return await PostPunch("ClockOut", parameters);
        }

        /// <summary>
        /// Mirrors ClockInScheduled, with Early in place of Late.
        /// </summary>
        public async Task<long> PunchOutTimeAsync(string AuthToken, DateTime? ActionDateTime, string PunchinSource = "iPhone", string Early = null, string NeedsApproval = null, string ShiftStart = null, string ShiftEnd = null)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("authtoken", AuthToken);
            parameters.Add("actiondatetime", ActionDateTime?.ToString(CultureInfo.InvariantCulture));
            parameters.Add("punchinsource", PunchinSource);
            parameters.Add("early", Early);
            parameters.Add("needsapproval", NeedsApproval);
            parameters.Add("shiftstart", ShiftStart);
            parameters.Add("shiftend", ShiftEnd);
            return await PostPunch("ClockOutScheduled", parameters);
        }

        /// <summary>
        /// Posts a punch to the time service; returns the punch's id, or 0 on any failure.
        /// </summary>
        async Task<long> PostPunch(string name, Dictionary<string, string> parameters)
        {
            try
            {
                using HttpClient myClient = new HttpClient();
                // Each call makes and disposes its own HttpClient; the status code isn't checked,
                // so a non-XML error body reaches LoadXml and fails there as an XmlException.
                var postResponse = await myClient.PostAsync(App.MobileTimeSvc + name, new FormUrlEncodedContent(parameters));
                var postResult = await postResponse.Content.ReadAsStringAsync();

                //*** Load XML ***
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching any external DTD or entity the
                // reply names.
                doc.XmlResolver = null;
                doc.LoadXml(postResult);

                // InnerText gathers every text node, so a reply whose only text is 1234 gives
                // "1234".
                string svcMsg = doc.InnerText;
                //*** Return Error Message ***
                if (svcMsg.Contains("error"))
                    throw new System.Exception(svcMsg);
                // Convert.ToInt64 turns "1234" into 1234; non-numeric text or a value beyond the
                // long range throws, and the catch returns 0.
                return Convert.ToInt64(svcMsg);
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                // The debug line is tagged with the service method name, for example ClockOut.
                Messages.Instance.WriteDebugMessage(name, ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// These synchronous forms block the calling thread on .Result; failures still come back as
        /// 0, because PostPunch catches them.
        /// </summary>
        public long PunchOutTime(string AuthToken, DateTime? ActionDateTime, string PunchinSource, string Early, string NeedsApproval, string ShiftStart, string ShiftEnd) => PunchOutTimeAsync(AuthToken, ActionDateTime, PunchinSource, Early, NeedsApproval, ShiftStart, ShiftEnd).Result;
        public long PunchInTime(string AuthToken, DateTime? ActionDateTime, string PunchinSource, string LaborCode, string Late, string NeedsApproval, string ShiftStart, string ShiftEnd) => PunchInTimeAsync(AuthToken, ActionDateTime, PunchinSource, LaborCode, Late, NeedsApproval, ShiftStart, ShiftEnd).Result;
        /// <summary>
        /// Materials and Lunch aren't taken here and are passed as null, so they go out as empty
        /// fields.
        /// </summary>
        public long PunchOutTask(string AuthToken, string TimeID, DateTime? StartTime, DateTime? EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID) => PunchOutTaskAsync(AuthToken, TimeID, StartTime, EndTime, WorkDone, Rate, Completed, Odometer, VehicleID, null, null).Result;
        public long PunchInTask(string AuthToken, DateTime? ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID) => PunchInTaskAsync(AuthToken, ActionDateTime, TaskID, customerName, TaskDescription, Odometer, VehicleID).Result;
    }
}
