/*
 * Covers the customer and job screens by driving a scripted phone against the test server state:
 * the customer picker ordered nearest first and filtered by name, the job picker limited to one
 * customer and filtered by job number, the job list and its customer filter, creating a job from
 * the job list or the job search, the offline alert, and the materials of the clocked-in task.
 * Rows pulls the list lines out of the rendered screen, so assertions compare exact row text and
 * order. Tests that change static device settings (position, connectivity) restore them in finally
 * blocks so later tests start from the defaults.
 */
using MobileTime_vNext;
using MobileTime_vNext.Models;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace MobileTime.Tests;

/// <summary>Customer search, job search, job list, create a job, job materials.</summary>
public class CustomerJobTests
{
    static TestPhone SignedIn()
    {
        var t = new TestPhone();
        t.SignIn();
        return t;
    }

    /// <summary>The list rows of the page on screen (lines under "list ...:").</summary>
    static List<string> Rows(TestPhone t) => t.Phone.Show().Split(Environment.NewLine).Where(l => l.StartsWith("  - ")).Select(l => l.Substring(4)).ToList();

    [Fact]
    public void CustomerPickerListsTheNearestFirstInAnyCultureFiltersByNameAndHandsThePickBackToJobIn()
    {
        using var t = SignedIn();
        try
        {
            // The position set here lies nearer to Initech than to the other seed customers. The
            // finally block sets it back to null because it is static and would otherwise leak
            // into other tests.
            t.Ui(() => CrossGeolocator.DevicePosition = new Position { Latitude = 34.92, Longitude = -81.02 });
            t.Phone.Tap("Job:");
            t.Phone.Tap("Search Customer");
            // Initech comes before Acme Corp, so the order is by distance, not by name.
            Assert.Equal(new[] { "Initech | 5 Office Park", "Acme Corp | 100 Main St", "Globex Inc | 22 Industrial Rd" }, Rows(t));

            // An empty search typed under Swedish culture re-runs the sort. Initech must still
            // come first, so the distance order must not depend on the current culture.
            TestPhone.InCulture("sv-SE", () => t.Phone.Type("customerSearch", ""));
            Assert.Equal("Initech | 5 Office Park", Rows(t)[0]);

            // The lowercase "glob" matches Globex Inc, so the name filter ignores case.
            t.Phone.Type("customerSearch", "glob");
            Assert.Equal(new[] { "Globex Inc | 22 Industrial Rd" }, Rows(t));

            // Picking a customer returns to the job-in page with its title entry filled.
            t.Phone.Tap("Globex Inc");
            var screen = t.Phone.Show();
            Assert.Contains("(JobInView)", screen);
            Assert.Contains("entry \"Customer/Location Title\": Globex Inc", screen);
        }
        finally { t.Ui(() => CrossGeolocator.DevicePosition = null); }
    }

    [Fact]
    public void JobPickerListsOnlyTheCustomersJobsFiltersByJobNumberClearsTheFilterAndHandsThePickBack()
    {
        using var t = SignedIn();
        // Adds a second job, 20, for customer 1 (Acme Corp), so the picker has two jobs to list
        // and filter.
        t.State.Projects.Add(new MobileTime.Server.Project { ID = 20, CustKey = 1, Description = "Boiler check" });
        t.JobInAt("Acme Corp");
        t.Phone.Tap("Search Job");
        Assert.Equal(new[] { "Job 10 | HVAC maintenance", "Job 20 | Boiler check" }, Rows(t));

        // "2" matches job 20 but not job 10 or the text "HVAC maintenance", which shows the filter
        // works on the job number.
        t.Phone.Type("searchEntry", "2");
        Assert.Equal(new[] { "Job 20 | Boiler check" }, Rows(t));
        // Clearing the filter must bring back both jobs.
        t.Phone.Type("searchEntry", "");
        Assert.Equal(new[] { "Job 10 | HVAC maintenance", "Job 20 | Boiler check" }, Rows(t));
        // The filter is applied again so that the pick below comes from a filtered list.
        t.Phone.Type("searchEntry", "2");

        t.Phone.Tap("Job 20");
        Assert.Contains("entry \"Job\": Boiler check", t.Phone.Show());
    }

    [Fact]
    public void JobListShowsEveryJobAndAPickedCustomerNarrowsItToThatCustomersJobs()
    {
        using var t = SignedIn();
        t.Phone.Tap("Job List");
        // Without a customer, the job list shows the jobs of every customer.
        Assert.Equal(new[] { "HVAC maintenance | Acme Corp", "Conveyor repair | Globex Inc", "Network cabling | Initech" }, Rows(t));

        t.Phone.Tap("Search customer");
        t.Phone.Type("Customer", "Init");
        t.Phone.Tap("Search customer");
        t.Phone.Tap("Initech");
        Assert.Contains("entry \"Customer\": Initech", t.Phone.Show());
        // After Initech is picked, only Initech's one job remains.
        Assert.Equal(new[] { "Network cabling | Initech" }, Rows(t));
    }

    [Fact]
    public void AJobCreatedFromTheJobListOrTheJobSearchIsSavedAndListedOnce()
    {
        using var t = SignedIn();
        t.Phone.Tap("Job List");
        t.Phone.Tap("Add job");
        t.Phone.Tap("Search customer");
        t.Phone.Tap("Globex Inc");
        Assert.Contains("entry \"Customer\": Globex Inc", t.Phone.Show());
        t.Phone.Type("Job description", "Belt replacement");
        t.Phone.Tap("Create");

        // Exactly one server project must exist, tied to customer 2 (Globex Inc), and it must also
        // be stored in the local database under the server's id.
        var project = Assert.Single(t.State.Projects, p => p.Description == "Belt replacement");
        Assert.Equal(2, project.CustKey);
        Assert.Contains("(JobListView)", t.Phone.Show());
        Assert.Contains("Belt replacement | Globex Inc", Rows(t));
        Assert.Equal("Belt replacement", t.Ui(() => App.Database.GetJob((int)project.ID)).ShortDescription);

        t.Phone.Back();
        // The second job is created through the job search for the same customer.
        t.JobInAt("Globex Inc");
        t.Phone.Tap("Search Job");
        t.Phone.Tap("Create job");
        t.Phone.Type("Job description", "Dock door sensor");
        t.Phone.Tap("Create");
        var created = Assert.Single(t.State.Projects, p => p.Description == "Dock door sensor");
        // Globex's jobs must be listed once each: the seed job 11, the job made from the job list,
        // and the new one. A duplicated row would break this equality.
        Assert.Equal(new[] { "Job 11 | Conveyor repair", "Job " + project.ID + " | Belt replacement", "Job " + created.ID + " | Dock door sensor" }, Rows(t));
    }

    [Fact]
    public void CreatingAJobWithoutACustomerAsksForOneAndSavesNothing()
    {
        using var t = SignedIn();
        int projects = t.State.Projects.Count;
        t.Phone.Tap("Job List");
        t.Phone.Tap("Add job");
        t.Phone.Type("Job description", "No customer");
        t.Phone.Tap("Create");

        // With no customer chosen, Create must alert, add no project and leave the detail page
        // open.
        Assert.Contains("Alert: Please select Customer/Location Title [OK]", t.Phone.Alerts);
        Assert.Equal(projects, t.State.Projects.Count);
        Assert.Contains("(JobListViewDetail)", t.Phone.Show());
    }

    [Fact]
    public void OfflineTheJobListShowsTheCannotConnectAlert()
    {
        using var t = SignedIn();
        try
        {
            // Turns connectivity off for this test only. The finally block turns it back on
            // because the setting is static.
            t.Ui(() => CrossConnectivity.DeviceConnected = false);
            t.Phone.Tap("Job List");
            Assert.Contains(t.Phone.Alerts, a => a.StartsWith("Cannot connect"));
            // Offline, the list stays empty and only the alert appears.
            Assert.Empty(Rows(t));
        }
        finally { t.Ui(() => CrossConnectivity.DeviceConnected = true); }
    }

    [Fact]
    public void MaterialsOfTheClockedInTaskLoadAndPullToRefreshShowsTheCurrentOnes()
    {
        using var t = SignedIn();
        t.ClockInAt("Acme Corp");
        // Clocking in leaves exactly one open time card (TimeEnd null) for jdoe. Materials are
        // attached to that card's task on the server.
        var card = t.State.TimeCards.Single(c => c.User == "jdoe" && c.TimeEnd == null);
        t.State.Materials.Add(new MobileTime.Server.Material { TaskID = card.TaskID, ItemNbr = 5003, Description = "Coil cleaner", Unit = "CAN", PQty = 2 });

        t.Phone.Tap("Job: In Job");
        t.Phone.Tap("Materials");
        Assert.Equal(new[] { "Coil cleaner | Quantity 2" }, Rows(t));

        t.State.Materials.Add(new MobileTime.Server.Material { TaskID = card.TaskID, ItemNbr = 5004, Description = "Gloves", Unit = "PR", PQty = 1 });
        // Starts a pull-to-refresh on the materials list of the current page.
        t.Ui(() => { ((ListView)((ContentPage)((NavigationPage)Application.Current.MainPage).CurrentPage).Content).BeginRefresh(); return 0; });
        // The refresh must show the material added after the first load.
        Assert.Equal(new[] { "Coil cleaner | Quantity 2", "Gloves | Quantity 1" }, Rows(t));

        t.State.Materials.RemoveAll(m => m.TaskID == card.TaskID);
        t.Ui(() => { ((ListView)((ContentPage)((NavigationPage)Application.Current.MainPage).CurrentPage).Content).BeginRefresh(); return 0; });
        // Once the server has no materials for the task, the refresh must clear the old rows and
        // leave the list empty.
        Assert.Empty(Rows(t));
    }

    [Fact]
    public void AMaterialsFractionalQuantityReadsTheSameOnAGermanPhone()
    {
        using var t = SignedIn();
        t.ClockInAt("Acme Corp");
        var card = t.State.TimeCards.Single(c => c.User == "jdoe" && c.TimeEnd == null);
        // A quantity of 1.5 is used to catch culture errors, such as a German phone reading it as
        // 15.
        t.State.Materials.Add(new MobileTime.Server.Material { TaskID = card.TaskID, ItemNbr = 5003, Description = "Coil cleaner", Unit = "CAN", PQty = 1.5m });
        t.Phone.Tap("Job: In Job");
        TestPhone.InCulture("de-DE", () => t.Phone.Tap("Materials"));
        // Either separator is accepted (1.5 or 1,5), so the test checks the value itself rather
        // than the culture's format.
        Assert.Matches(@"^Coil cleaner \| Quantity 1[.,]5$", Assert.Single(Rows(t)));
    }
}
