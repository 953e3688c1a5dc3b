using MobileTime_vNext;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Models;
using Xunit;

namespace MobileTime.Tests;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheLoginPage()
    {
        using var t = new TestPhone();
        Assert.Contains("Sign in", t.Phone.Show());
        Assert.False(t.OnMainPage);
    }

    [Fact]
    public void StoredCredentialsTheServerAcceptsSignInAtStart()
    {
        using var t = new TestPhone();
        t.Ui(() => TestPhone.Security.SaveCredentials("jdoe", App.APPNAME, new Dictionary<string, string> { ["Password"] = "secret1" }));
        t.Restart();
        Assert.True(t.OnMainPage);
        Assert.Equal("jdoe", App.UserName);
        Assert.Equal("jdoe", t.State.UserOf(App.AuthToken).UserName);
    }

    [Fact]
    public void WrongStoredPasswordShowsTheLoginPage()
    {
        using var t = new TestPhone();
        t.Ui(() => TestPhone.Security.SaveCredentials("jdoe", App.APPNAME, new Dictionary<string, string> { ["Password"] = "wrong" }));
        t.Restart();
        Assert.False(t.OnMainPage);
    }

    [Fact]
    public void StoredTokenOnlyIsRefreshedAtStart()
    {
        using var t = new TestPhone();
        t.Ui(() => TestPhone.Security.SaveCredentials("jdoe", App.APPNAME, new Dictionary<string, string> { ["UID"] = "jdoe", ["AuthHeader"] = "stale" }));
        t.Restart();
        Assert.True(t.OnMainPage);
        Assert.NotEqual("stale", App.AuthToken);
        Assert.Equal("jdoe", t.State.UserOf(App.AuthToken).UserName);
    }

    [Fact]
    public void StatusSyncSeesAServerChangeAndRaisesTheEventOnlyOnAChange()
    {
        using var t = new TestPhone();
        t.SignIn();
        var raised = 0;
        EventHandler count = (s, e) => Interlocked.Increment(ref raised);
        StatusChecker.PunchedInSinceChanged += count;
        try
        {
            t.State.Users.First(u => u.UserName == "jdoe").WorkStatus = (int)Status.Available;
            SyncNow();
            Assert.True(SpinWait.SpinUntil(() => raised == 1, 10000));
            Assert.Equal((int)Status.Available, App.UserStatus.WorkStatus);
            Assert.Contains(t.Phone.Notifications, n => n.Contains(NotificationCenterHandler.NotificationTitle));

            SyncNow();
            Thread.Sleep(1500);
            Assert.Equal(1, raised);
        }
        finally { StatusChecker.PunchedInSinceChanged -= count; }
    }

    /// <summary>Makes the next sync due and fires the app's sync timer now.</summary>
    static void SyncNow()
    {
        StatusChecker.SyncTime = DateTime.Now;
        App.t.Change(0, Timeout.Infinite);
    }
}
