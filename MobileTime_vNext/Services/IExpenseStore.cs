/*
 * Declares asynchronous expense calls: create an expense on a task and get back a long, delete an
 * expense by id, and upload a receipt image as bytes.
 */
using MobileTime_vNext.Models;
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    public interface IExpenseStore<Expense>
    {
        System.Threading.Tasks.Task<long> CreateExpense(string PWDToken, long TaskID, string VendorName, string VendorInvoiceNbr, double ReceiptAmt, double Gallons, int Mileage, int Expensetype);
        System.Threading.Tasks.Task<long> DeleteExpense(string PWDToken, long ExpenseID);
        System.Threading.Tasks.Task<bool> UploadExpenseImage(string PWDToken, byte[] ExpenseImage, long ExpenseID);
    }
}
