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
            set { _IX_ExpenseType = value; }
        }

        private string _Name;
        public string Name
        {
            set { _Name = value; }
        }
    }
}
