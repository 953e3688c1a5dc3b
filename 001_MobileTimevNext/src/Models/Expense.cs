namespace MobileTime_vNext.Models
{
    /// <summary>
    /// An expense receipt tied to a task.
    /// </summary>
    public class Expense
    {
        private long _TaskID;
        public long TaskID
        {
            set { _TaskID = value; }
        }

        private string _VendorName;
        public string VendorName
        {
            set { _VendorName = value; }
        }

        private string _VendorInvoiceNbr;
        public string VendorInvoiceNbr
        {
            set { _VendorInvoiceNbr = value; }
        }

        /// <summary>
        /// The amount is held as a double, so decimal cents may not be exact.
        /// </summary>
        private double _ReceiptAmt;
        public double ReceiptAmt
        {
            set { _ReceiptAmt = value; }
        }

        /// <summary>
        /// The receipt image bytes, stored as assigned.
        /// </summary>
        private byte[] _Image;
        public byte[] Image
        {
            set { _Image = value; }
        }
    }
}
