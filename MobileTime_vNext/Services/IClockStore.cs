/*
 * Declares punch-in and punch-out calls for the work day and for single tasks. Each comes in a
 * blocking form and a Task-returning form that take an auth token and return a long. Flags such as
 * Early, Late, NeedsApproval, Rate and Completed are passed as strings.
 */
using MobileTime_vNext.Models;
using System;

namespace MobileTime_vNext.Services
{
    public interface IClockStore
    {
        /// <summary>
        /// ActionDateTime is nullable, so a caller may pass no time.
        /// </summary>
        long PunchOutTime(string AuthToken, Nullable<DateTime> ActionDateTime, string PunchinSource, string Early, string NeedsApproval, string ShiftStart, string ShiftEnd);
        System.Threading.Tasks.Task<long> PunchOutTimeAsync(string AuthToken, Nullable<DateTime> ActionDateTime, string PunchinSource, string Early, string NeedsApproval, string ShiftStart, string ShiftEnd);
        long PunchInTime(string AuthToken, Nullable<DateTime> ActionDateTime, string PunchinSource, string LaborCode, string Late, string NeedsApproval, string ShiftStart, string ShiftEnd);
        System.Threading.Tasks.Task<long> PunchInTimeAsync(string AuthToken, Nullable<DateTime> ActionDateTime, string PunchinSource, string LaborCode, string Late, string NeedsApproval, string ShiftStart, string ShiftEnd);
        /// <summary>
        /// Unlike its async form, this blocking task punch-out takes no Materials or Lunch. Those
        /// values can only be sent through PunchOutTaskAsync.
        /// </summary>
        long PunchOutTask(string AuthToken, string TimeID, Nullable<DateTime> StartTime, Nullable<DateTime> EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID);
        System.Threading.Tasks.Task<long> PunchOutTaskAsync(string AuthToken, string TimeID, Nullable<DateTime> StartTime, Nullable<DateTime> EndTime, string WorkDone, string Rate, string Completed, string Odometer, string VehicleID, string Materials, string Lunch);
        long PunchInTask(string AuthToken, Nullable<DateTime> ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID);
        System.Threading.Tasks.Task<long> PunchInTaskAsync(string AuthToken, Nullable<DateTime> ActionDateTime, string TaskID, string customerName, string TaskDescription, string Odometer, string VehicleID);
    }
}
