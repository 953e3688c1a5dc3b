/*
 * Opens the mileage page from the dashboard and checks the vehicle picker, its start readings,
 * saving an end reading to the server, and offline behaviour. The vehicle list is read from the
 * rendered picker text. One test hooks the view model to show that loaded vehicles are added on
 * the UI thread.
 */
using MobileTime_vNext.ViewModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace MobileTime.Tests;

public class MileageTests
{
    /// <summary>Signs in and opens the mileage page from the dashboard, as a user does.</summary>
    static TestPhone OnMileage(Action<MobileTime.Server.ServerState> seed = null)
    {
        var t = new TestPhone();
        seed?.Invoke(t.State);
        t.SignIn();
        t.Phone.Tap("Mileage");
        return t;
    }

    [Fact]
    public void MileagePageListsTheVehiclesNotInUseBySomeoneElse()
    {
        using var t = OnMileage();
        var screen = t.Phone.Show();
        Assert.Contains("Vehicle Mileage", screen);
        Assert.Contains("0: Ford Transit | 1: Chevrolet Silverado}", screen);
        // Tacoma is not offered because it is in use by someone else.
        Assert.DoesNotContain("Tacoma", screen);
    }

    [Fact]
    public void TheOnlyVehicleIsSelectedByItself()
    {
        // Giving vehicle 2 to another user leaves Ford Transit as the only choice. It is selected
        // by itself and shows its 42100 start reading.
        using var t = OnMileage(s => s.Vehicles.Single(v => v.ID == 2).User = "bwong");
        var screen = t.Phone.Show();
        Assert.Contains("picker PickerVehicles \"Vehicle\": Ford Transit {0: Ford Transit}", screen);
        Assert.Contains("entry \"Start Miles\": 42100", screen);
    }

    [Fact]
    public void SavedEndReadingIsKeptAndBecomesTheNextStart()
    {
        using var t = OnMileage();
        t.Phone.Pick("PickerVehicles", 1);
        // Index 1 is Chevrolet Silverado, whose last reading of 63550 becomes the start.
        Assert.Contains("entry \"Start Miles\": 63550", t.Phone.Show());
        t.Phone.Type("End Miles", "63600");
        t.Phone.Tap("Customer");
        t.Phone.Tap("Acme Corp");
        Assert.Contains("entry \"Location\": Acme Corp", t.Phone.Show());
        t.Phone.Tap("Save");

        var rental = t.State.Rentals.Single(r => r.User == "jdoe");
        Assert.Equal((2, "63550", "63600", "Acme Corp"), (rental.VehicleID, rental.StartingOdometer, rental.EndingOdometer, rental.Location));
        // After a save the End Miles entry is emptied.
        Assert.Contains("entry \"End Miles\": " + Environment.NewLine, t.Phone.Show());
        Assert.Empty(t.Phone.Alerts);

        t.Phone.Pick("PickerVehicles", 1);
        // The saved 63600 end is now the start, and after a restart the dashboard's mileage line
        // shows it too.
        Assert.Contains("entry \"Start Miles\": 63600", t.Phone.Show());
        t.Restart();
        Assert.Contains("[Mileage: Chevrolet Silverado 63600]", t.Phone.Show());
    }

    [Fact]
    public void OfflineTheSaveIsNotPossibleAndOverrideIsOff()
    {
        using var t = OnMileage();
        t.Phone.Pick("PickerVehicles", 0);
        t.Phone.Tap("EntOverride");
        Assert.Contains("switch EntOverride: on", t.Phone.Show());
        try
        {
            // Going offline switches Override back off and disables Save, so the tap sends
            // nothing.
            t.Ui(() => CrossConnectivity.DeviceConnected = false);
            Assert.Contains("switch EntOverride: off", t.Phone.Show());
            t.Phone.Tap("Save");
            Assert.Contains("[Save] (disabled)", t.Phone.Show());
            Assert.Empty(t.State.Rentals.Where(r => r.User == "jdoe"));
        }
        finally { t.Ui(() => CrossConnectivity.DeviceConnected = true); }
    }

    [Fact]
    public void LoadedVehiclesAreAddedOnTheUiThread()
    {
        using var t = OnMileage();
        var offUi = false;
        t.Ui(() =>
        {
            var vm = (VehicleMileageViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext;
            // Each time Vehicles is replaced, the new collection is watched. Any change made off
            // the UI thread sets offUi.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "Vehicles") vm.Vehicles.CollectionChanged += (c, a) => offUi |= Device.IsInvokeRequired; };
            return 0;
        });
        // Tapping the vehicle picker makes the page load its vehicles again.
        t.Phone.Tap("Vehicles");

        Assert.True(SpinWait.SpinUntil(() => t.Phone.Show().Contains("0: Ford Transit | 1: Chevrolet Silverado}"), 10000));
        Assert.False(offUi);
    }
}
