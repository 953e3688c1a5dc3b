using System;

namespace MobileTime_vNext.Models
{
    /*
     Model to store information related to the task the user is currently "assigned" to
    */
    public class UserTask
    {
        /// <summary>
        /// ID identifies this record, while TaskID refers to the task it belongs to; the two are
        /// separate values.
        /// </summary>
        int _ID;
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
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
        /// <summary>
        /// Both times are nullable; a null EndTime can stand for a task that has not been punched
        /// out yet.
        /// </summary>
        DateTime? fStartTime;
        public DateTime? StartTime
        {
            get
            {
                return fStartTime;
            }
            set
            {
                fStartTime = value;
            }
        }
        DateTime? fEndTime;
        public DateTime? EndTime
        {
            get
            {
                return fEndTime;
            }
            set
            {
                fEndTime = value;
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
        string fWorkDone;
        public string WorkDone
        {
            get
            {
                return fWorkDone;
            }
            set
            {
                fWorkDone = value;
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
        /// Lunch and Materials are kept as strings and passed through to PunchOutTaskAsync
        /// unchanged.
        /// </summary>
        string fLunch;
        public string Lunch
        {
            get
            {
                return fLunch;
            }
            set
            {
                fLunch = value;
            }
        }
        string fMaterials;
        public string Materials
        {
            get
            {
                return fMaterials;
            }
            set
            {
                fMaterials = value;
            }
        }

        /// <summary>
        /// The job and customer of this device's current task in the local database; null for a
        /// task read from the server, which may then be edited with any customer and job.
        /// </summary>
        public int? JobId { get; set; }
        public int? CustomerId { get; set; }
        /// <summary>
        /// The server's project the task belongs to.
        /// </summary>
        public long? ProjectId { get; set; }
        public bool isSelected { get; set; }

        // As the task search reads them from the server: the day's latest time card and its hours,
        // the task's latest card ever, and the task's own fields.
        public long TaskStatus { get; set; }
        public int TimeCardID { get; set; }
        public double Total { get; set; }
        public DateTime LastBegin { get; set; }
        public DateTime LastEnd { get; set; }
        public string B1 { get; set; }
        public string B2 { get; set; }
        public string B3 { get; set; }
        public string B4 { get; set; }
        public string B5 { get; set; }
        public string B6 { get; set; }
        public string B7 { get; set; }
        public string F1 { get; set; }
        public string F2 { get; set; }
        public string F3 { get; set; }
        public string F4 { get; set; }
        public string F5 { get; set; }
        public string F6 { get; set; }
        public string F7 { get; set; }
        public string ADDRESS1 { get; set; }
        public string ADDRESS2 { get; set; }
        public string ADDRESS3 { get; set; }
        public string ADDRESS4 { get; set; }
        public string ADD_BY { get; set; }
        public string ADD_DATE { get; set; }
    }
}
