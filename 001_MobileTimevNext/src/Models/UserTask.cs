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
    }
}
