/*
 * Holds one asset's id and description with the names of the customer and location it is at and
 * the id and text of its task, as plain get/set properties with no checks; unset strings stay null
 * and unset ids stay 0.
 */
namespace MobileTime_vNext.Models
{
    /// <summary>
    /// An asset with the customer, location and task it is at.
    /// </summary>
    public class Asset
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        private string _Customer;
        public string Customer
        {
            get { return _Customer; }
            set { _Customer = value; }
        }

        private string _Location;
        public string Location
        {
            get { return _Location; }
            set { _Location = value; }
        }

        private string _TaskDescription;
        public string TaskDescription
        {
            get { return _TaskDescription; }
            set { _TaskDescription = value; }
        }

        /// <summary>
        /// An int here, while Expense.TaskID is a long.
        /// </summary>
        private int _TaskID;
        public int TaskID
        {
            get { return _TaskID; }
            set { _TaskID = value; }
        }
    }
}
