/*
 * Checks sign-in through the login page, a wrong password, and sign-out followed by a second user.
 * Results are read from the server's sessions, the security store and the app's static state.
 */
using MobileTime_vNext;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Models;
using Xunit;

namespace MobileTime.Tests;

public class LoginTests
{
    [Fact]
    public void SignInWithASeedUserShowsTheMainPageAndKeepsTheSessionAndTheAppsClaims()
    {
        using var t = new TestPhone();
        t.SignIn();
        Assert.True(t.OnMainPage);
        Assert.Equal("jdoe", t.State.UserOf(App.AuthToken).UserName);
        // The security store is read on the UI thread, where the app keeps it.
        Assert.Equal("jdoe", t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)["UID"]));
        Assert.Equal("mt.time", App.APPCLAIMS["Time entry"]);
    }

    [Fact]
    public void WrongPasswordShowsTheAlertAndTheLoginPageStays()
    {
        using var t = new TestPhone();
        t.SignIn(password: "nope");
        Assert.Contains(t.Phone.Alerts, a => a.Contains("Unauthorized Access"));
        Assert.False(t.OnMainPage);
        // A failed sign-in must store nothing under the app's name.
        Assert.Empty(t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)));
    }

    [Fact]
    public void SignOutShowsTheLoginPageAndKeepsNothingForTheNextUser()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.State.Users.First(u => u.UserName == "jdoe").WorkStatus = (int)Status.Available;
        DashboardTests.SyncNow();
        // Waiting until the app shows Available means the next user's Unavailable is not just an
        // unloaded default.
        Assert.True(SpinWait.SpinUntil(() => App.UserStatus.WorkStatus == (int)Status.Available, 10000));
        t.Phone.Tap("Logout");
        Assert.Contains("Sign in", t.Phone.Show());
        Assert.Empty(t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)));
        Assert.True(string.IsNullOrEmpty(App.AuthToken));
        // After logout, no sync time is left in the future.
        Assert.True(StatusChecker.SyncTime <= DateTime.Now);

        t.SignIn("asmith", "secret2");
        Assert.Contains("[Status: Unavailable]", t.Phone.Show());
        Assert.Contains("[Call: N/A]", t.Phone.Show());
    }
}
