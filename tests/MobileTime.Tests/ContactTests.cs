/*
 * Exercises the contacts tab: listing the seed colleagues with their availability dots, filtering
 * by typed name, opening call, message and email addresses for the selected colleague, and the
 * alerts for a missing selection or an unreachable server. Each test starts from OnContacts, which
 * signs in and opens the tab. Dots reads the dot image file of each listed contact from the tab's
 * view model. The checks use the screen text, the alerts and opened URIs the phone records, and
 * the app's local database.
 */
using MobileTime_vNext;
using MobileTime_vNext.ViewModels;
using MobileTime_vNext.Views;
using Xamarin.Forms;
using Xunit;

namespace MobileTime.Tests;

public class ContactTests
{
    /// <summary>Signs in and opens the contacts tab, as a user does.</summary>
    static TestPhone OnContacts()
    {
        var t = new TestPhone();
        t.SignIn();
        t.Phone.Tap("Contacts");
        return t;
    }

    /// <summary>Name → dot image file of the contacts the tab lists.</summary>
    static Dictionary<string, string> Dots(TestPhone t) => t.Ui(() =>
        ((ContactViewModel)((MainPage)((NavigationPage)Application.Current.MainPage).RootPage).Children.OfType<ContactListView>().Single().BindingContext)
            .Contacts.ToDictionary(c => c.Name, c => c.ContactAvailabilityImage.File));

    [Fact]
    public void ContactsTabListsTheSeedColleaguesWithTheirDotAndFillsTheDashboardTable()
    {
        using var t = OnContacts();
        var screen = t.Phone.Show();
        foreach (var name in new[] { "John Doe", "Anna Smith", "Ben Wong" })
            Assert.Contains(name, screen);
        var dots = Dots(t);
        // John Doe and Anna Smith have different availability, so their dot files differ.
        Assert.Equal("greenDot.png", dots["John Doe"]);
        Assert.Equal("redDot.png", dots["Anna Smith"]);
        // Opening the tab also stores the three colleagues in the app's local contacts table.
        Assert.Equal(3, t.Ui(() => App.Database.GetContactsAsync().Result.Count));
    }

    [Fact]
    public void TypingANameNarrowsTheListAndNoMatchShowsAnEmptyList()
    {
        using var t = OnContacts();
        // A lowercase "anna" still finds "Anna Smith", so the filter ignores case.
        t.Phone.Type("txtContact", "anna");
        var screen = t.Phone.Show();
        Assert.Contains("Anna Smith", screen);
        Assert.DoesNotContain("John Doe", screen);
        Assert.DoesNotContain("Ben Wong", screen);

        t.Phone.Type("txtContact", "nobody");
        Assert.Contains("(empty)", t.Phone.Show());
        // A search with no match shows an empty list and raises no alert.
        Assert.Empty(t.Phone.Alerts);
    }

    [Fact]
    public void CallMessageAndEmailOpenTheSelectedColleaguesAddresses()
    {
        using var t = OnContacts();
        t.Phone.Tap("Ben Wong");
        t.Phone.Tap("Call");
        t.Phone.Tap("Message");
        t.Phone.Tap("Email");
        // The URIs are expected in tap order, each built from Ben Wong's seed phone number or
        // email.
        Assert.Equal(new[] { "tel:704-555-0103", "sms:704-555-0103", "mailto:bwong@timeservice.example" }, t.Phone.OpenedUris);
    }

    [Fact]
    public void CallWithNobodySelectedShowsAnAlertAndOpensNothingAlsoAfterTheListChanged()
    {
        using var t = OnContacts();
        // With no contact selected, Call alerts and opens nothing.
        t.Phone.Tap("Call");
        Assert.Single(t.Phone.Alerts, a => a.Contains("select a contact"));

        t.Phone.Tap("Ben Wong");
        // Filtering to "anna" drops Ben Wong from the list, so his earlier selection no longer
        // counts. The second Call must alert again instead of calling him.
        t.Phone.Type("txtContact", "anna");
        t.Phone.Tap("Call");
        Assert.Equal(2, t.Phone.Alerts.Count(a => a.Contains("select a contact")));
        Assert.Empty(t.Phone.OpenedUris);
    }

    [Fact]
    public void NoServerShowsTheCannotConnectAlert()
    {
        using var t = OnContacts();
        // With the server stopped, the search triggered by typing cannot reach it, and the app
        // must alert instead of failing silently.
        t.Server.StopAsync().Wait();
        t.Phone.Type("txtContact", "anna");
        Assert.Contains(t.Phone.Alerts, a => a.Contains("Cannot connect"));
    }
}
