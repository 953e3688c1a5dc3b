/*
 * Covers the dashboard's status punch, background sync, task search permission, Send GPS, logging
 * and credential actions, end to end. Taps go through the phone driver, and results are read from
 * the rendered screen text, alerts, notifications and the server's in-memory state. The dashboard
 * only refreshes after the server answers, so screen checks poll through Shows instead of reading
 * once. Several tests change process-wide settings: the permission answer, an environment
 * variable, the default culture and a static event subscription. Each restores them in a finally
 * block so later tests start from the usual values.
 */
using MobileTime_vNext;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xunit;

namespace MobileTime.Tests;

public class DashboardTests
{
    /// <summary>Waits until the screen shows text (the dashboard refreshes after the server answers).</summary>
    static bool Shows(TestPhone t, string text) => SpinWait.SpinUntil(() => t.Phone.Show().Contains(text), 10000);

    [Fact]
    public void PunchingTheShiftInAndOutShowsTheStatusTheServerThenHas()
    {
        using var t = new TestPhone();
        t.SignIn();
        Assert.True(Shows(t, "[Status: Unavailable]"));

        // Tapping the status line opens the status page, where the Punch In and Punch Out buttons
        // are.
        t.Phone.Tap("Status: Unavailable");
        t.Phone.Tap("Punch In");
        Assert.True(Shows(t, "[Status: Available]"));
        Assert.Contains("(DashboardView)", t.Phone.Show());
        // The server must have recorded an In punch for jdoe, not only the screen showing
        // Available.
        Assert.Contains(t.State.ShiftPunches, p => p.User == "jdoe" && p.In);

        t.Phone.Tap("Status: Available");
        t.Phone.Tap("Punch Out");
        Assert.True(Shows(t, "[Status: Unavailable]"));
    }

    [Fact]
    public void APunchTheServerRefusesAlertsAndKeepsThePageOpen()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Status:");
        // Clearing the server's sessions under a lock on the state makes the next punch's token
        // unknown to the server, so it refuses the punch.
        lock (t.State) t.State.Sessions.Clear();
        t.Phone.Tap("Punch In");
        Assert.Contains("Error: Punch in failed [Ok]", t.Phone.Alerts);
        Assert.Contains("(UserStatusPage)", t.Phone.Show());
        // Neither the refused punch nor any later retry may leave a punch on the server.
        Assert.Empty(t.State.ShiftPunches);
    }

    [Fact]
    public void AStatusChangedOnTheServerShowsAfterTheBackgroundSyncWhichRaisesTheEventOnlyOnAChange()
    {
        using var t = new TestPhone();
        t.SignIn();
        Assert.True(Shows(t, "[Status: Unavailable]"));
        var raised = 0;
        // Interlocked is used because the event can be raised from the sync's thread rather than
        // the test thread.
        EventHandler count = (s, e) => Interlocked.Increment(ref raised);
        StatusChecker.PunchedInSinceChanged += count;
        try
        {
            // Only the server's copy changes, so the dashboard can learn of it only through a
            // sync.
            t.State.Users.First(u => u.UserName == "jdoe").WorkStatus = (int)Status.Available;
            SyncNow();
            Assert.True(Shows(t, "[Status: Available]"));
            Assert.Equal(1, raised);
            Assert.Contains(t.Phone.Notifications, n => n.Contains(NotificationCenterHandler.NotificationTitle));

            SyncNow();
            // Waiting for SyncTime to move past the present gives the second sync time to finish
            // before the count is checked. An unchanged status must leave the count at 1.
            Assert.True(SpinWait.SpinUntil(() => StatusChecker.SyncTime > DateTime.Now, 10000));
            Assert.Equal(1, raised);
        }
        finally { StatusChecker.PunchedInSinceChanged -= count; }
    }

    /// <summary>Starts the app's sync now, as its pages do.</summary>
    internal static void SyncNow() => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.DataManager.StartSync(true));

    [Fact]
    public void TaskSearchWithoutLocationPermissionAlertsWithTheHiddenText()
    {
        using var t = new TestPhone();
        t.SignIn();
        // Denied stays in force only for the tap. The finally block restores Granted so later
        // tests can open Task Search.
        CrossPermissions.DeviceAnswer = PermissionStatus.Denied;
        try
        {
            t.Phone.Tap("Task Search");
        }
        finally { CrossPermissions.DeviceAnswer = PermissionStatus.Granted; }
        Assert.Contains("Location Authorization Requested: Task Search feature disabled [__StringID__9]", t.Phone.Alerts);
        Assert.Contains("(DashboardView)", t.Phone.Show());
    }

    [Fact]
    public void SendGpsOffAJobOrCallAlerts()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Send GPS");
        Assert.Contains("Error: Not On Job or Call [Ok]", t.Phone.Alerts);
    }

    [Fact]
    public void SendGpsOnACallSendsThePosition()
    {
        using var t = new TestPhone();
        var jdoe = t.State.Users.First(u => u.UserName == "jdoe");
        // The contact's On Call status is what makes Send GPS allowed. It is set before sign-in so
        // the app loads it.
        t.State.Contacts.First(c => c.Name == jdoe.Name).Status = "On Call";
        t.SignIn();
        t.Phone.Tap("Status:");
        t.Phone.Tap("Punch In");
        t.Phone.Tap("Call:");
        Assert.True(Shows(t, "[Call: On Call]"));

        // The environment variable supplies the position the phone reports, given as latitude and
        // longitude separated by a comma.
        Environment.SetEnvironmentVariable("MOBILETIME_POSITION", "35.25,-80.75");
        try
        {
            t.Phone.Tap("Send GPS");
            Assert.True(SpinWait.SpinUntil(() => jdoe.Lat == 35.25 && jdoe.Lng == -80.75, 10000));

            // A Swedish phone writes "−80,5" (a Unicode minus); the service still gets the position.
            Environment.SetEnvironmentVariable("MOBILETIME_POSITION", "35.5,-80.5");
            // The Swedish culture is the threads' default only inside this block. The tap and the
            // wait both run there.
            TestPhone.InCulture("sv-SE", () => { t.Phone.Tap("Send GPS"); Assert.True(SpinWait.SpinUntil(() => jdoe.Lat == 35.5, 10000)); });
            Assert.Equal(-80.5, jdoe.Lng);
        }
        finally { Environment.SetEnvironmentVariable("MOBILETIME_POSITION", null); }
    }

    [Fact]
    public void VerboseLoggingThenWriteAndSendTheLog()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Verbose Logging");
        t.Phone.Tap("Write Log");
        // The log lands in the test's own data folder, so the path in the alert is known in
        // advance.
        string file = Path.Combine(t.DataDir, "debug.log");
        Assert.Contains("Log: Log written to " + file + " [Ok]", t.Phone.Alerts);
        // The session line carries the 24-hour time.
        Assert.Contains("STARTING LOGGING SESSION: " + DateTime.Now.ToString("yyyy-MM-dd HH:"), File.ReadAllText(file));

        t.Phone.Tap("Send Log");
        // The sent log reaches the server as a WriteTrace entry that carries the session line.
        Assert.True(SpinWait.SpinUntil(() => t.State.Logs.Any(l => l.Kind == "WriteTrace" && l.Message.Contains("STARTING LOGGING SESSION")), 10000));
    }

    [Fact]
    public void ClearCredentialsEmptiesTheLocalDataAndTheStoredSignIn()
    {
        using var t = new TestPhone();
        t.SignIn();
        // Waiting until contacts have been stored locally means the empty check afterwards proves
        // that the clear removed them.
        Assert.True(SpinWait.SpinUntil(() => App.Database.GetContactsAsync().Result.Count > 0, 10000));
        t.Phone.Tap("Clear Credentials");
        Assert.Empty(App.Database.GetContactsAsync().Result);
        Assert.Empty(t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)));
        // With the stored sign-in gone, a restart cannot sign in by itself and stays off the main
        // page.
        t.Restart();
        Assert.False(t.OnMainPage);
    }

    [Fact]
    public void AStatusHeldForWeeksShowsItsMinutes()
    {
        using var t = new TestPhone();
        var jdoe = t.State.Users.First(u => u.UserName == "jdoe");
        jdoe.WorkStatus = (int)Status.Available;
        // Thirty days is 30 × 1440 = 43200 minutes. The expected " - 4320" is the start of that
        // figure as shown after the status.
        t.State.Contacts.First(c => c.Name == jdoe.Name).StatusChangeTime = DateTime.Now.AddDays(-30);
        t.SignIn();
        SyncNow();
        Assert.True(Shows(t, " - 4320"));
    }
}
