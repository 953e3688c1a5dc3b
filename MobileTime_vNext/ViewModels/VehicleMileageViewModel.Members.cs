using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    public partial class VehicleMileageViewModel
    {
        /// <summary>
        /// The vehicles the user may take; an empty list when the service lists none.
        /// </summary>
        private async Task<List<Vehicle>> GetLocationVehicles() => await VehicleStore.GetVehiclesAsync(App.AuthToken) ?? new List<Vehicle>();

        private void SaveMyVehicle(Vehicle vehicle) => App.Database.SaveVehicle(vehicle);

        /// <summary>
        /// Pushes what the phone holds to the server (the app's sync); true once it has run.
        /// </summary>
        private async Task<bool> UploadPendingRecords()
        {
            await App.DataManager.StartSync(true);
            return true;
        }

        /// <summary>
        /// Offline the buttons are off and override mode is turned off.
        /// </summary>
        private void HandleOfflineMode()
        {
            AreButtonsEnabled = CrossConnectivity.Current.IsConnected;
            if (!AreButtonsEnabled)
                InOverride = false;
        }

        /// <summary>
        /// Logs the trip on the selected vehicle against the current task, at the location in the
        /// override field (the picked customer, or the text typed while overriding). Success resets
        /// the form; failure alerts.
        /// </summary>
        private async void SaveMileage()
        {
            try
            {
                HandleOfflineMode();
                if (!AreButtonsEnabled)
                    return;
                if (SelectedVehicle == null)
                    await _pageService.DisplayAlert("Vehicle Mileage", "Pick a vehicle first.", "OK");
                else if (await VehicleStore.SaveVehicleMileagev2Async(App.AuthToken, SelectedVehicle.ID, StartMiles, EndMiles, OverrideText))
                    ResetForm();
                else
                    await _pageService.DisplayAlert("Vehicle Mileage", "The mileage was not saved.", "OK");
            }
            catch (Exception ex)
            {
                ActivityLogger.WriteError("Error", Logger, ex.Message, ex.StackTrace);
                await _pageService.DisplayAlert("Vehicle Mileage", "The mileage was not saved: " + ex.Message, "OK");
            }
        }
    }
}
