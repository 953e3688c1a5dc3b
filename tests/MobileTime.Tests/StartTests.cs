/*
 * Checks what the app does at start with nothing stored, with a stored password the server accepts
 * or rejects, and with only a stored token. Each case restarts on the same data folder after
 * writing the security store.
 */
using MobileTime_vNext;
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
        // Only a password is stored. Start must sign in with it.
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
        // Only a user id and an old header are stored. Start must swap the header for a token the
        // server knows.
        t.Ui(() => TestPhone.Security.SaveCredentials("jdoe", App.APPNAME, new Dictionary<string, string> { ["UID"] = "jdoe", ["AuthHeader"] = "stale" }));
        t.Restart();
        Assert.True(t.OnMainPage);
        Assert.NotEqual("stale", App.AuthToken);
        Assert.Equal("jdoe", t.State.UserOf(App.AuthToken).UserName);
    }
}
