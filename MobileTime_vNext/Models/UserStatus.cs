/*
 * Holds one user's current punch-in state as plain properties over private fields.
 * StatusChecker.SyncCurrentStatus copies every property from the first item the status store
 * returns into App.UserStatus. It does so only when that item's WorkStatus differs from the value
 * already held, so WorkStatus works as the change marker and changes to other fields alone are not
 * copied.
 */
using System;

namespace MobileTime_vNext.Models
{
    public class UserStatus
    {
        string fExtension;
        public string Extension
        {
            get
            {
                return fExtension;
            }
            set
            {
                fExtension = value;
            }
        }
        string fName;
        public string Name
        {
            get
            {
                return fName;
            }
            set
            {
                fName = value;
            }
        }
        string fCellPhone;
        public string CellPhone
        {
            get
            {
                return fCellPhone;
            }
            set
            {
                fCellPhone = value;
            }
        }
        /// <summary>
        /// An int rather than the Status enum. StatusChecker compares it with
        /// (int)Status.Available, so 1 means available and 0 unavailable. Any other int is stored
        /// unchecked.
        /// </summary>
        int fWorkStatus;
        public int WorkStatus
        {
            get
            {
                return fWorkStatus;
            }
            set
            {
                fWorkStatus = value;
            }
        }
        string fDivision;
        public string Division
        {
            get
            {
                return fDivision;
            }
            set
            {
                fDivision = value;
            }
        }
        /// <summary>
        /// Nullable, so a status with no timestamp can be held.
        /// </summary>
        DateTime? fStatusDateTime;
        public DateTime? StatusDateTime
        {
            get
            {
                return fStatusDateTime;
            }
            set
            {
                fStatusDateTime = value;
            }
        }
        string fTaskDescription;
        public string TaskDescription
        {
            get
            {
                return fTaskDescription;
            }
            set
            {
                fTaskDescription = value;
            }
        }
        int fTaskID;
        public int TaskID
        {
            get
            {
                return fTaskID;
            }
            set
            {
                fTaskID = value;
            }
        }
        string fCustomer;
        public string Customer
        {
            get
            {
                return fCustomer;
            }
            set
            {
                fCustomer = value;
            }
        }
        /// <summary>
        /// Nullable. Nothing here ties it to TaskID or StatusDateTime.
        /// </summary>
        DateTime? fTaskPunchInDateTime;
        public DateTime? TaskPunchInDateTime
        {
            get
            {
                return fTaskPunchInDateTime;
            }
            set
            {
                fTaskPunchInDateTime = value;
            }
        }
        /// <summary>
        /// Stored as given; nothing keeps it in step with TaskPunchInDateTime.
        /// </summary>
        int fPunchedInMinutes;
        public int PunchedInMinutes
        {
            get
            {
                return fPunchedInMinutes;
            }
            set
            {
                fPunchedInMinutes = value;
            }
        }
        /// <summary>
        /// A decimal, so fractional hours such as 37.5 are kept exactly.
        /// </summary>
        decimal fWeeklyHoursWorked;
        public decimal WeeklyHoursWorked
        {
            get
            {
                return fWeeklyHoursWorked;
            }
            set
            {
                fWeeklyHoursWorked = value;
            }
        }
    }
}
