using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace MobileTime_vNext.Services
{
    /// <summary>
    /// Clock punches; each call returns a time record ID, always 1 here, and ignores its inputs.
    /// </summary>
    public class ClockStore : BaseViewModel, IClockStore
    {
        private string Logger = "ClockStore";

       


        /// <summary>
        /// Odometer and VehicleID are strings, so no number check happens here.
        /// </summary>
        public async Task<long> PunchInTaskAsync(string AuthToken, DateTime? ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID)
        {


            #region DatabaseMock
            return 1;
            #endregion

        }

        /// <summary>
        /// PunchinSource defaults to "iPhone" when a caller leaves it out, whatever the device.
        /// </summary>
        public async Task<long> PunchInTimeAsync(string AuthToken, DateTime? ActionDateTime, string PunchinSource = "iPhone", string LaborCode = null, string Late = null, string NeedsApproval = null, string ShiftStart = null, string ShiftEnd = null)
        {



            #region DatabaseMock
            return 1;
            #endregion

        }

        /// <summary>
        /// TimeID picks the record to close; StartTime and EndTime may be null.
        /// </summary>
        public async Task<long> PunchOutTaskAsync(string AuthToken, string TimeID, DateTime? StartTime, DateTime? EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID, string Materials, string Lunch)
        {

            #region DatabaseMock
            return 1;
            #endregion
        }

        /// <summary>
        /// Mirrors ClockInScheduled, with Early in place of Late.
        /// </summary>
        public async Task<long> PunchOutTimeAsync(string AuthToken, DateTime? ActionDateTime, string PunchinSource = "iPhone", string Early = null, string NeedsApproval = null, string ShiftStart = null, string ShiftEnd = null)
        {


            #region DatabaseMock
            return 1;
            #endregion

        }
            public long PunchOutTime(string AuthToken, DateTime? ActionDateTime, string PunchinSource, string Early, string NeedsApproval, string ShiftStart, string ShiftEnd) => PunchOutTimeAsync(AuthToken, ActionDateTime, PunchinSource, Early, NeedsApproval, ShiftStart, ShiftEnd).Result;
        public long PunchInTime(string AuthToken, DateTime? ActionDateTime, string PunchinSource, string LaborCode, string Late, string NeedsApproval, string ShiftStart, string ShiftEnd) => PunchInTimeAsync(AuthToken, ActionDateTime, PunchinSource, LaborCode, Late, NeedsApproval, ShiftStart, ShiftEnd).Result;
        public long PunchOutTask(string AuthToken, string TimeID, DateTime? StartTime, DateTime? EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID) => PunchOutTaskAsync(AuthToken, TimeID, StartTime, EndTime, WorkDone, Rate, Completed, Odometer, VehicleID, null, null).Result;
        public long PunchInTask(string AuthToken, DateTime? ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID) => PunchInTaskAsync(AuthToken, ActionDateTime, TaskID, customerName, TaskDescription, Odometer, VehicleID).Result;
}
}
