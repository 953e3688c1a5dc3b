/*
 * Holds one expense receipt tied to a task: the vendor, invoice number, amount and receipt image,
 * plus ids of the customer, job, vendor and expense type, along with gallons, billing and payment
 * fields. Equipment, total miles and labor type are nullable and may be left unset, while the int,
 * double and bool members default to 0 or false.
 */
namespace MobileTime_vNext.Models
{
    public class Expense
    {
        private long _TaskID;
        public long TaskID
        {
            get { return _TaskID; }
            set { _TaskID = value; }
        }

        private string _VendorName;
        public string VendorName
        {
            get { return _VendorName; }
            set { _VendorName = value; }
        }

        private string _VendorInvoiceNbr;
        public string VendorInvoiceNbr
        {
            get { return _VendorInvoiceNbr; }
            set { _VendorInvoiceNbr = value; }
        }

        private double _ReceiptAmt;
        public double ReceiptAmt
        {
            get { return _ReceiptAmt; }
            set { _ReceiptAmt = value; }
        }

        /// <summary>
        /// Image holds the receipt image's raw bytes, and the property passes the same array
        /// reference in and out.
        /// </summary>
        private byte[] _Image;
        public byte[] Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        public int CustomerId { get; set; }
        public int JobId { get; set; }
        public int VendorId { get; set; }
        public int? EquipmentId { get; set; }
        public double? TotalMiles { get; set; }
        public string CustomerEmployeeId { get; set; }
        public int ExpenseType { get; set; }
        public double Gallons { get; set; }
        public bool IsBillable { get; set; }
        public int SourceId { get; set; }
        public int APPayment { get; set; }
        public int? LaborTypeId { get; set; }
        public bool IsGasReciept { get; set; }
    }
}
