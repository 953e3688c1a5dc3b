/*
 * Drives the assets screens through a scripted phone and checks both the rendered screen text and
 * the asset records in the test's server state (t.State). Each test starts from OnAssets, which
 * signs in, opens the assets tab and picks a type. The tests cover listing by type, moving an
 * asset to a customer, job and destination, keeping the customer when none is picked, a move the
 * server refuses, and selecting an asset through the view model's command.
 */
using MobileTime_vNext.ViewModels;
using MobileTime_vNext.Views;
using Xamarin.Forms;
using Xunit;

namespace MobileTime.Tests;

public class AssetTests
{
    /// <summary>Signs in, opens the assets tab and picks the type (0 Tools, 1 Equipment), as a user does.</summary>
    static TestPhone OnAssets(int type)
    {
        var t = new TestPhone();
        // Signing in has to come first, because the assets tab is only reached after sign-in.
        t.SignIn();
        t.Phone.Tap("View Assets");
        t.Phone.Pick("PickerAssets", type);
        return t;
    }

    [Fact]
    public void ATypeListsItsAssetsAndNotThoseOfAnotherType()
    {
        using var t = OnAssets(0);
        var screen = t.Phone.Show();
        // Rows read "name | location", or "name | customer | location" when the asset has a
        // customer.
        Assert.Contains("Cordless drill | Warehouse", screen);
        Assert.Contains("12 ft ladder | Acme Corp | Acme HQ", screen);
        Assert.DoesNotContain("generator", screen);

        // Switching the picker to 1 (Equipment) must reload the list, so drill rows from type 0
        // must not remain.
        t.Phone.Pick("PickerAssets", 1);
        screen = t.Phone.Show();
        Assert.Contains("5 kW generator | Warehouse", screen);
        Assert.DoesNotContain("drill", screen);
    }

    [Fact]
    public void MovingAnAssetToACustomerJobAndVendorShowsInTheList()
    {
        using var t = OnAssets(0);
        t.Phone.Tap("Cordless drill");
        t.Phone.Tap("Customer");
        t.Phone.Tap("Acme Corp");
        t.Phone.Tap("Job");
        t.Phone.Tap("HVAC maintenance");
        t.Phone.Type("Destination", "Acme");
        t.Phone.Tap("Acme Corp (contact)");
        // The suggestion picked from typing "Acme" must fill the destination entry before Save is
        // tapped.
        Assert.Contains("entry txtLocation \"Destination\": Acme Corp (contact)", t.Phone.Show());
        t.Phone.Tap("Save");

        var screen = t.Phone.Show();
        Assert.Contains("(AssetView)", screen);
        Assert.Contains("Cordless drill | Acme Corp | Acme Corp (contact)", screen);
        // The drill is asset 1 in the seed data. After the move it should hold customer 1 and job
        // 10, Acme Corp's HVAC maintenance job.
        var drill = t.State.Assets.Single(a => a.ID == 1);
        Assert.Equal((1, 10L), (drill.CustomerId, drill.JobID));
    }

    [Fact]
    public void SavingWithoutACustomerKeepsTheAssetsCustomer()
    {
        using var t = OnAssets(0);
        t.Phone.Tap("12 ft ladder");
        t.Phone.Type("Destination", "Dock 4");
        t.Phone.Tap("Save");

        Assert.Contains("12 ft ladder | Acme Corp | Dock 4", t.Phone.Show());
        // No customer was picked, so asset 2 (the ladder) keeps customer 1 while its destination
        // changes to Dock 4.
        Assert.Equal(1, t.State.Assets.Single(a => a.ID == 2).CustomerId);
    }

    [Fact]
    public void AMoveTheServiceRefusesAlertsAndKeepsThePage()
    {
        using var t = OnAssets(0);
        t.Phone.Tap("Cordless drill");
        // Removing the asset from the server after its detail page is open makes the save fail on
        // the server side.
        t.State.Assets.RemoveAll(a => a.ID == 1);
        t.Phone.Type("Destination", "Dock 4");
        t.Phone.Tap("Save");

        Assert.Contains("Error: The asset was not moved. [Close]", t.Phone.Alerts);
        Assert.Contains("(AssetDetailView)", t.Phone.Show());
    }

    [Fact]
    public void SelectingAnAssetThroughItsCommandOpensOneDetailPage()
    {
        using var t = OnAssets(0);
        t.Ui(() =>
        {
            // Executes the selection command directly instead of tapping a row.
            var vm = (AssetViewModel)((MainPage)((NavigationPage)Application.Current.MainPage).RootPage).Children.OfType<AssetView>().Single().BindingContext;
            vm.CommandSelectAsset.Execute(vm.Assets[0]);
            return 0;
        });

        Assert.Contains("(AssetDetailView)", t.Phone.Show());
        // A stack count of 2, the root plus one detail page, shows the command pushed the page
        // only once.
        Assert.Equal(2, t.Ui(() => Application.Current.MainPage.Navigation.NavigationStack.Count));
    }
}
