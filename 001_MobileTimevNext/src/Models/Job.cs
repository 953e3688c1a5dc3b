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
            set { _ID = value; }
        }

        private string _ShortDescription;
        public string ShortDescription
        {
            set { _ShortDescription = value; }
        }

        private double _BidAmount;
        public double BidAmount
        {
            set { _BidAmount = value; }
        }

        private double _ActualCost;
        public double ActualCost
        {
            set { _ActualCost = value; }
        }

        private double _HoursToCompletion;
        public double HoursToCompletion
        {
            set { _HoursToCompletion = value; }
        }
    }
}
