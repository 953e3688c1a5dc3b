using MobileTime.Phone;
using MobileTime.Server;
using MobileTime_vNext;
using MobileTime_vNext.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MobileTime.Tests;

/// <summary>
/// One test's world: a fresh server stand-in and the app started on the phone stand-in with its
/// own data folder, as a user starts it.
/// </summary>
public sealed class TestPhone : IDisposable
{
    public WebApplication Server { get; }
    public string Url { get; }
    public ServerState State { get; }
    public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "mobiletime-" + Guid.NewGuid().ToString("N"));
    public PhoneDriver Phone { get; private set; }

    public TestPhone()
    {
        (Server, Url) = ServerHost.Start();
        State = Server.Services.GetRequiredService<ServerState>();
        Phone = PhoneDriver.Start(Url, DataDir);
    }

    /// <summary>Closes the app and starts it again on the same data folder.</summary>
    public void Restart() => Phone = PhoneDriver.Start(Url, DataDir);

    /// <summary>Runs code on the phone's UI thread (where the app's code runs) and settles.</summary>
    public T Ui<T>(Func<T> work)
    {
        var done = new TaskCompletionSource<T>();
        Device.BeginInvokeOnMainThread(() => { try { done.SetResult(work()); } catch (Exception ex) { done.SetException(ex); } });
        var result = done.Task.GetAwaiter().GetResult();
        Phone.WaitIdle();
        return result;
    }

    /// <summary>Signs in through the login page as a user does.</summary>
    public void SignIn(string user = "jdoe", string password = "secret1")
    {
        Phone.Tap("Sign in");
        Phone.Type("User", user);
        Phone.Type("Password", password);
        Phone.Tap("Sign in");
    }

    /// <summary>Opens Job In from the dashboard and picks the customer in its customer search.</summary>
    public void JobInAt(string customer)
    {
        Phone.Tap("Job:");
        Phone.Tap("Search Customer");
        Phone.Tap(customer);
    }

    /// <summary>Clocks in at the customer; the dashboard shows it once the sync that follows the save has run.</summary>
    public void ClockInAt(string customer)
    {
        JobInAt(customer);
        Phone.Tap("Save");
        SpinWait.SpinUntil(() => Phone.Show().Contains("[Job: In Job]"), 10000);
    }

    /// <summary>Runs the steps with the phone set to a culture (e.g. "de-DE"), then sets it back. The
    /// culture is the threads' default, so it also reaches the app's timer and pool threads.</summary>
    public static void InCulture(string name, Action steps)
    {
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(name);
        try { steps(); }
        finally { System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null; }
    }

    public static ISecurityStore Security => DependencyService.Get<ISecurityStore>();

    public bool OnMainPage => Ui(() => Application.Current.MainPage is NavigationPage nav && nav.RootPage is MobileTime_vNext.Views.MainPage);

    public void Dispose()
    {
        Server.StopAsync().Wait();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
