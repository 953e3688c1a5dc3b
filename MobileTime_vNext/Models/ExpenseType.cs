namespace MobileTime_vNext.Models
{
    /// <summary>
    /// An expense category with its index and name.
    /// </summary>
    public class ExpenseType
    {
        private int _IX_ExpenseType;
        public int IX_ExpenseType
        {
            get { return _IX_ExpenseType; }
            set { _IX_ExpenseType = value; }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int etcl_reimbursable { get; set; }

        /// <summary>
        /// A fuel receipt: the type named "fuel", in any case.
        /// </summary>
        public bool IsFuel => _Name?.ToLower() == "fuel";
    }
}
