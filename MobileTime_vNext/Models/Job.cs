using System;

namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A job record with its bid, actual cost and remaining hours.
    /// </summary>
    public class Job
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _ShortDescription;
        public string ShortDescription
        {
            get { return _ShortDescription; }
            set { _ShortDescription = value; }
        }

        private double _BidAmount;
        public double BidAmount
        {
            get { return _BidAmount; }
            set { _BidAmount = value; }
        }

        private double _ActualCost;
        public double ActualCost
        {
            get { return _ActualCost; }
            set { _ActualCost = value; }
        }

        private double _HoursToCompletion;
        public double HoursToCompletion
        {
            get { return _HoursToCompletion; }
            set { _HoursToCompletion = value; }
        }

        /// <summary>
        /// The customer's NameID; null for a job not tied to a known customer.
        /// </summary>
        public int? CustomerId { get; set; }
        /// <summary>
        /// The customer's name and code.
        /// </summary>
        public string Name { get; set; }
        public string CUSTOMER { get; set; }
        public string ADDRESS1 { get; set; }
        public string ADDRESS2 { get; set; }
        public string ADDRESS3 { get; set; }
        public string ADDRESS4 { get; set; }
        public string CITY { get; set; }
        public string STATE { get; set; }
        public string ZIP { get; set; }
        public string ADD_BY { get; set; }
        public string ADD_DATE { get; set; }
        public string EMAIL { get; set; }
        public string NOTES { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int Completed { get; set; }
        public int? EmployeeId { get; set; }
        public int? Duration { get; set; }
        public string WorkSummary { get; set; }
        public double PayRate { get; set; }
        public string InvoiceNo { get; set; }
        public bool IsApproved { get; set; }
        public string JobNotes { get; set; }
        public string JobNotesSeen { get; set; }
        public long SyncId { get; set; }
        /// <summary>
        /// The job's state ("IN PROGRESS OPEN" takes charges), its labor type, and whether it
        /// stands for no real job (bypass).
        /// </summary>
        public string Status { get; set; } = "";
        public int LaborType { get; set; }
        public bool byPass { get; set; }

        /// <summary>
        /// A copy of the job as it stands now.
        /// </summary>
        public Job Snapshot() => (Job)MemberwiseClone();
    }
}
