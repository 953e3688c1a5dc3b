/*
 * Runs the expense page from a fresh clock-in: a fixed byte array is given to the camera stub, the
 * shift start is backdated, and the page is opened. The tests then save expenses with vendors
 * picked or created through the vendor search. Checks are made against the server's stored
 * expenses and vendors, the local Receipts copy, the screen and any alerts. Validation cases check
 * both the alert text and that nothing reached the server.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Xunit;

namespace MobileTime.Tests;

/// <summary>Expenses with a receipt photo; vendor search and create.</summary>
public class ExpenseTests
{
    /// <summary>
    /// The bytes are 3000 values of i × 7 wrapped to a byte, for example i = 40 gives 280 − 256 =
    /// 24. Any change in the stored image shows as a mismatch.
    /// </summary>
    static readonly byte[] Receipt = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();

    /// <summary>
    /// Signs in, clocks in at Acme's job, an hour ago as the phone keeps it (the Expense button waits 55 minutes), and opens
    /// the expense page from Job In, with the receipt photo the camera will give.
    /// </summary>
    static TestPhone OnExpensePage()
    {
        var t = new TestPhone();
        var photo = Path.Combine(t.DataDir, "receipt.jpg");
        Directory.CreateDirectory(t.DataDir);
        File.WriteAllBytes(photo, Receipt);
        // The camera stub hands back this file when the page asks for a photo.
        CrossMedia.DevicePhoto = photo;
        t.SignIn();
        t.JobInAt("Acme Corp");
        t.Phone.Tap("Search Job");
        t.Phone.Tap("HVAC maintenance");
        t.Phone.Tap("Save");
        // Ui needs a Func, so the lambda returns a dummy 0. The task's start is moved an hour back
        // on the UI thread, which is where the app's database code runs.
        t.Ui(() =>
        {
            var task = MobileTime_vNext.App.Database.GetCurrentTask();
            task.StartTime = DateTime.Now.AddHours(-1);
            MobileTime_vNext.App.Database.SaveCurrentTask(task);
            return 0;
        });
        t.Phone.Tap("Job:");
        t.Phone.Tap("Expense");
        return t;
    }

    /// <summary>Focuses the vendor field (opens the vendor search), finds the vendor and picks it.</summary>
    static void PickVendor(TestPhone t, string search, string vendor)
    {
        // Typing an empty string into the Vendor field only focuses it, and focusing it opens the
        // vendor search.
        t.Phone.Type("Vendor", "");
        t.Phone.Type("Vendor name", search);
        t.Phone.Tap(vendor);
    }

    [Fact]
    public void AnExpenseWithAPhotoAVendorAndATypeIsSavedOnTheServerWithItsImage()
    {
        using var t = OnExpensePage();
        t.Phone.Tap("Pick photo");
        PickVendor(t, "Shell", "Shell Station");
        t.Phone.Pick("expenseType", 1);
        t.Phone.Type("Receipt number", "R-100");
        t.Phone.Type("Amount", "12.5");
        t.Phone.Tap("Save");

        var expense = Assert.Single(t.State.Expenses);
        // Picker index 1 is stored as expense type 3, while index 0 is stored as type 1 in the gas
        // tests. The picker position is not the stored type.
        Assert.Equal(("jdoe", "Shell Station", "R-100", 12.5, 3), (expense.User, expense.VendorName, expense.VendorInvoiceNbr, expense.ReceiptAmt, expense.ExpenseType));
        Assert.Equal(Receipt, expense.Image);
        // The raw request JSON must carry the employee id that belongs to the signed-in user.
        Assert.Contains("\"CustomerEmployeeId\":\"E1001\"", expense.Json);
        // A copy of the receipt is kept on the phone under Receipts, named by the server-assigned
        // expense ID.
        Assert.Equal(Receipt, File.ReadAllBytes(Path.Combine(t.DataDir, "Receipts", expense.ID.ToString())));
        Assert.Contains("(JobInView)", t.Phone.Show());
        Assert.Empty(t.Phone.Alerts);
    }

    [Fact]
    public void WithoutAnAmountAmountIsRequiredIsShownAndNothingIsSaved()
    {
        using var t = OnExpensePage();
        PickVendor(t, "Shell", "Shell Station");
        t.Phone.Pick("expenseType", 1);
        t.Phone.Type("Receipt number", "R-101");
        t.Phone.Tap("Save");

        Assert.Contains("Invalid data: Amount is required [Ok]", t.Phone.Alerts);
        Assert.Empty(t.State.Expenses);
        Assert.Contains("(ExpenseView)", t.Phone.Show());
    }

    [Fact]
    public void AGasReceiptWithoutGallonsShowsItsMessage()
    {
        using var t = OnExpensePage();
        PickVendor(t, "Shell", "Shell Station");
        t.Phone.Pick("expenseType", 0);
        // Choosing the first expense type brings up the Gallons field on the page.
        Assert.Contains("\"Gallons\"", t.Phone.Show());
        t.Phone.Type("Receipt number", "R-102");
        t.Phone.Type("Amount", "40");
        t.Phone.Tap("Save");

        Assert.Contains("Invalid data: Gallons/Galleons is required [Ok]", t.Phone.Alerts);
        Assert.Empty(t.State.Expenses);
    }

    [Fact]
    public void AGasReceiptWithoutAnAmountIsSaved()
    {
        using var t = OnExpensePage();
        PickVendor(t, "Shell", "Shell Station");
        t.Phone.Pick("expenseType", 0);
        t.Phone.Type("Receipt number", "R-103");
        t.Phone.Type("Gallons", "12");
        t.Phone.Tap("Save");

        var expense = Assert.Single(t.State.Expenses);
        // A gas expense needs gallons but no amount, so the amount is stored as 0.
        Assert.Equal((1, 12.0, 0.0), (expense.ExpenseType, expense.Gallons, expense.ReceiptAmt));
        Assert.Empty(t.Phone.Alerts);
    }

    [Fact]
    public void VendorSearchFindsASeedVendorAndAVendorCreatedFromIt()
    {
        using var t = OnExpensePage();
        t.Phone.Type("Vendor", "");
        t.Phone.Type("Vendor name", "depot");
        Assert.Contains("Home Depot", t.Phone.Show());

        t.Phone.Tap("Create vendor");
        t.Phone.Type("Vendor name", "Bob's Hardware");
        t.Phone.Tap("Save");
        Assert.Contains(t.State.Vendors, v => v.Name == "Bob's Hardware");
        Assert.Contains("Bob's Hardware", t.Phone.Show());

        t.Phone.Type("Vendor name", "bob");
        t.Phone.Tap("Bob's Hardware");
        Assert.Contains("entry vendor \"Vendor\": Bob's Hardware", t.Phone.Show());
    }

    [Fact]
    public void AVendorCreatedAtThePositionOfASwedishPhoneIsRegisteredThere()
    {
        using var t = OnExpensePage();
        // The position is set on the UI thread and cleared in the finally block so other tests see
        // no device position.
        t.Ui(() => CrossGeolocator.DevicePosition = new Position { Latitude = 35.25, Longitude = -80.75 });
        try
        {
            t.Phone.Type("Vendor", "");
            t.Phone.Tap("Create vendor");
            t.Phone.Type("Vendor name", "Bob's Hardware");
            t.Phone.Tap("useCurrentPosition");
            // Only the save runs under Swedish culture. The coordinates must still reach the
            // server as exactly 35.25 and −80.75.
            TestPhone.InCulture("sv-SE", () => t.Phone.Tap("Save"));
            Assert.Contains(t.State.Vendors, v => v.Name == "Bob's Hardware" && v.Lat == 35.25 && v.Lng == -80.75);
        }
        finally { t.Ui(() => CrossGeolocator.DevicePosition = null); }
    }

    [Fact]
    public void ACustomersContactBringsTheCustomerItsJobAndTheCustomerExpenseType()
    {
        using var t = OnExpensePage();
        // Picking a customer's contact entry fills in the customer and switches the expense type
        // to Customer charge.
        PickVendor(t, "Acme", "Acme Corp (contact)");

        var screen = t.Phone.Show();
        Assert.Contains("picker expenseType \"Expense type\": Customer charge", screen);
        Assert.Contains("Acme Corp", screen);
        Assert.Contains("(ExpenseView)", screen);
    }
}
