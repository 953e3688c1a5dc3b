/*
 * Stores a materials record: free materials text under a user ID and a row ID, an item's number,
 * description, type fields, vendor and warehouse numbers and unit, its quantity, cost and price,
 * and the job it was kept for. Every member is a plain get/set property.
 */
namespace MobileTime_vNext.Models
{
    /// <summary>
    /// Materials text recorded against a user ID.
    /// </summary>
    public class Material
    {
        private string _Materials;
        public string Materials
        {
            get { return _Materials; }
            set { _Materials = value; }
        }

        private string _UserID;
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int ITEM_NBR { get; set; }
        public string DESCRIPTION { get; set; }
        public string MATL_TYPE { get; set; }
        public string SRC_TYPE { get; set; }
        public int VEND_NBR { get; set; }
        public int WH_NBR { get; set; }
        public string UNIT { get; set; }
        /// <summary>
        /// Quantity, cost and price are decimal, unlike the double amounts in Job and Expense.
        /// </summary>
        public decimal PQTY { get; set; }
        public decimal PCOST { get; set; }
        public decimal PPRICE { get; set; }
        public int tm_type { get; set; }
        /// <summary>
        /// The job the material was kept for on this device.
        /// </summary>
        public int JobId { get; set; }
    }
}
