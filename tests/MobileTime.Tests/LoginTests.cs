using MobileTime_vNext;
using Xunit;

namespace MobileTime.Tests;

public class LoginTests
{
    [Fact]
    public void SignInWithASeedUserShowsTheMainPageAndTheNextStartSignsInByItself()
    {
        using var t = new TestPhone();
        t.SignIn();
        Assert.True(t.OnMainPage);
        Assert.Equal("jdoe", t.State.UserOf(App.AuthToken).UserName);
        Assert.Equal("jdoe", t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)["UID"]));

        t.Restart();
        Assert.True(t.OnMainPage);
    }

    [Fact]
    public void WrongPasswordShowsTheAlertAndTheLoginPageStays()
    {
        using var t = new TestPhone();
        t.SignIn(password: "nope");
        Assert.Contains(t.Phone.Alerts, a => a.Contains("Unauthorized Access"));
        Assert.False(t.OnMainPage);
        Assert.Empty(t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)));
    }

    [Fact]
    public void SignOutShowsTheLoginPageAndKeepsNothing()
    {
        using var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Logout");
        Assert.Contains("Sign in", t.Phone.Show());
        Assert.Empty(t.Ui(() => TestPhone.Security.GetCredentials(App.APPNAME)));
        Assert.True(string.IsNullOrEmpty(App.AuthToken));
        t.Restart();
        Assert.False(t.OnMainPage);
    }
}
