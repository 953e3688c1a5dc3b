/*
 * Code-behind for an expense form that keeps its type picker, text entries and photo preview in
 * step with an ExpenseViewModel. Text handlers parse amount, gallons and end miles into the view
 * model, setting amount or gallons to null when the entry is emptied. Photo handlers read camera
 * or gallery results into an image on the view model, resized with the selected job's coordinates.
 * The expense type decides whether the gallon row shows and which photo buttons are enabled, and
 * ExpenseSession.Job switches the job field between a job search and an account-code autocomplete
 * popup.
 */
using MobileTime_vNext.Services;
using MobileTime_vNext.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseView : ContentPage
    {
        /// <summary>
        /// Set only by the constructor that takes a view model or by the ViewModel setter; the
        /// parameterless constructor leaves it unset.
        /// </summary>
        ExpenseViewModel viewModel;

        /// <summary>
        /// Resolved from DependencyService on each access.
        /// </summary>
        IMediaPickerService mediaPicker => DependencyService.Get<IMediaPickerService>();

        public ExpenseView()
        {
            InitializeComponent();
        }

        public ExpenseView(ExpenseViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
            // A saved expense closes the page.
            viewModel.ExpenseSaved += async (sender, e) => await Navigation.PopAsync();
            // The picker shows the view model's type (a binding would be dropped the first time the
            // picker changes its own selection).
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ExpenseViewModel.SelectedExpenseType))
                    expenseType.SelectedItem = viewModel.SelectedExpenseType;
            };
        }

        /// <summary>
        /// Runs on every appearance: reloads string data, starts the view model, then sets the
        /// preview, gallon row and photo buttons from the view model's state.
        /// </summary>
        protected override void OnAppearing()
        {

            // The returned task is not awaited, so the rest of this method runs before the data
            // arrives.
            viewModel.FetchStringData();
            viewModel.OnAppearing();
            if (viewModel.Photo?.FileName == null)
            {
                Photo.Source = null;
            }
            else
            {
                // The type name is lower-cased before comparing, so "Fuel" or "FUEL" shows the
                // fixed icon instead of the photo file.
                Photo.Source = viewModel.SelectedExpenseType?.Name?.ToLower() == "fuel" ? "gps_icon_ai.png" : viewModel.Photo.FileName;
            }
            // With no type selected, the gallon row keeps whatever visibility it had.
            if (viewModel.SelectedExpenseType != null)
                gallonStack.IsVisible = viewModel.SelectedExpenseType.IsFuel;

            // A positive ExpenseID marks an existing expense, whose photo cannot be replaced; ID
            // zero or below enables both buttons.
            if (viewModel.ExpenseID > 0)
            {
                TakePhotoButton.IsEnabled = false;
                PickPhotoButton.IsEnabled = false;
            }
            else
            {
                TakePhotoButton.IsEnabled = true;
                PickPhotoButton.IsEnabled = true;
            }
        }

        public ExpenseViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        protected override void OnDisappearing()
        {
        }

        /// <summary>
        /// Validates fields, takes a photo, fills an empty Location from the current location even
        /// when the photo is cancelled, and only then hands the photo on.
        /// </summary>
        private async void OnTakePhoto_Clicked(object sender, EventArgs e)
        {
            viewModel.ValidateField();

            // Zero stands in when there is no job.
            var jobLat = 0.0f;
            var jobLng = 0.0f;

            if (viewModel.SelectedJob != null)
            {
                // The job's coordinates are narrowed to float before they reach
                // SetImageWithResize.
                jobLat = (float)viewModel.SelectedJob.Latitude;
            }
            if (viewModel.SelectedJob != null)
            {
                jobLng = (float)viewModel.SelectedJob.Longitude;
            }
            // The result is an array that PopPhoto walks; null ends the handler after the location
            // step.
            var photo = await mediaPicker.TakePhotoAsync();

            if (string.IsNullOrEmpty(viewModel.Location))
                viewModel.Location = viewModel.CurrentLocation.ToString();

            if (photo == null)
                return;

            await PopPhoto(photo, jobLat, jobLng);
        }

        /// <summary>
        /// Reads each non-null result into memory, replaces the view model's Photo with it, resizes
        /// it with the given coordinates and punch-in location type, and previews its file; with
        /// several results, the last one is what the view model keeps.
        /// </summary>
        private async Task PopPhoto(PickPhotoResult[] photoResult, float latitude, float longitude)
        {
            foreach (var photo in photoResult)
            {
                if (photo != null)
                {
                    // Disposed once the photo is read, so no file handle stays open per photo.
                    using Stream stream = photo.GetStream();
                    byte[] photoData;
                    using (var memoryStream = new MemoryStream())
                    {
                        // The whole stream is copied before ToArray, so photoData holds every byte
                        // of the photo.
                        await stream.CopyToAsync(memoryStream);
                        photoData = memoryStream.ToArray();
                    }


                    viewModel.Photo = (new Models.Image
                    {
                        BitmapData = photoData,
                        FileName = photo.FileName
                    });

                    // Called on the image just assigned, once BitmapData already holds the raw
                    // bytes.
                    viewModel.Photo.SetImageWithResize(photoData, latitude, longitude, viewModel.PunchInLocationType);
                    // The preview shows the file by its name, not the resized bitmap.
                    Photo.Source = photo.FileName;
                }
            }
        }

        private async void OnPickPhoto_Clicked(object sender, EventArgs e)
        {
            // Here, unlike the camera path, picker failures are caught and shown as an alert.
            try
            {


                viewModel.ValidateField();
                var jobLat = 0.0f;
                var jobLng = 0.0f;
                // Here the photo is picked before Location and the job coordinates are filled, the
                // reverse of the camera path.
                var photo = await mediaPicker.PickPhotoAsync();
                if (string.IsNullOrEmpty(viewModel.Location))
                {

                    viewModel.Location = viewModel.CurrentLocation.ToString();

                }

                if (viewModel.SelectedJob != null)
                {
                    jobLat = (float)viewModel.SelectedJob.Latitude;
                }
                if (viewModel.SelectedJob != null)
                {
                    jobLng = (float)viewModel.SelectedJob.Longitude;
                }

                if (photo != null)
                {
                    await PopPhoto(photo, jobLat, jobLng);
                }
                else
                {
                    // A cancelled pick leaves Photo with null bytes and a null file name, so the
                    // next OnAppearing clears the preview.
                    viewModel.Photo = (new Models.Image()
                    {
                        BitmapData = null,
                        FileName = null
                    });
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void OnVendor_Focused(object sender, EventArgs e)
        {
            // With the popup flag set, vendors are refreshed and a view model alert is shown
            // without being awaited; otherwise the vendor search opens.
            if (viewModel.ShowPopup == true)
            {
                viewModel.UpdateVendors();
                DisplayAlert(viewModel.Title, viewModel.Message, viewModel.Cancel);
            }
            else
            {
                viewModel.CommandShowVendorSearch.Execute(null);
            }
        }

        private void OnSave_Clicked(object sender, EventArgs e)
        {
            // CanExecute is checked first, so an unready form does nothing; the page closes only
            // through the ExpenseSaved handler set in the constructor.
            if (viewModel.CommandSaveExpense.CanExecute(null))
                viewModel.CommandSaveExpense.Execute(null);
        }

        /// <summary>
        /// Clears the form: the view model's fields, and the entries that only feed it.
        /// </summary>
        private void OnReset_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandResetExpense.Execute(null);
            // Each non-empty entry cleared here raises its TextChanged handler: amount and gallons
            // become null again, while end miles keeps its value because empty text fails to
            // parse.
            amount.Text = gallons.Text = endMiles.Text = null;
            Photo.Source = null;
        }

        private void Amount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text clears the amount in the view model, so a cleared field is not saved.
            if (amount.Text != "" && amount.Text != null)
            {
                // Text that fails to parse, such as "12.x", leaves the previous Amount in place.
                if (double.TryParse(amount.Text, out var amountValue))
                    viewModel.Amount = amountValue;
            }
            else
            {
                viewModel.Amount = null;
            }
        }

        private void Gallons_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (gallons.Text != "" && gallons.Text != null)
            {
                // Gallons take whole numbers only: "3" sets 3, while "3.5" fails to parse and
                // keeps the old value.
                if (int.TryParse(gallons.Text, out var gallonCount))
                    viewModel.Gallons = gallonCount;
            }
            else
            {
                viewModel.Gallons = null;
            }
        }

        private async void OnExpenseType_Focused(object sender, FocusEventArgs e)
        {
            // Awaited here, unlike in OnAppearing, and repeated each time the picker gains focus.
            await viewModel.FetchStringData();
        }

        private void OnPickerExpenseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A type the user picked goes to the view model, which takes it or refuses it (a customer
            // type needs an open job); the picker then shows what the view model holds.
            if (((Picker)sender).SelectedItem != viewModel.SelectedExpenseType)
            {
                viewModel.CommandExpenseChange.Execute(((Picker)sender).SelectedItem);
                ((Picker)sender).SelectedItem = viewModel.SelectedExpenseType;
            }
            // Fuel types show the gallon row; only a new expense (ID zero) has its preview
            // swapped, to the icon for fuel or to nothing otherwise.
            if (viewModel.SelectedExpenseType != null)
            {
                gallonStack.IsVisible = viewModel.SelectedExpenseType.IsFuel;

                if (viewModel.ExpenseID == 0)
                    Photo.Source = viewModel.SelectedExpenseType.IsFuel ? "gps_icon_ai.png" : null;
            }

            // Photo buttons are enabled only for a non-fuel type; with no type, ?? true leaves
            // both disabled.
            TakePhotoButton.IsEnabled = !(viewModel.SelectedExpenseType?.IsFuel ?? true);
            PickPhotoButton.IsEnabled = !(viewModel.SelectedExpenseType?.IsFuel ?? true);
        }

        private void TxtEndMiles_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only whole-number text updates EndMiles; empty or non-numeric text keeps the last
            // value.
            if (int.TryParse(e.NewTextValue, out var miles))
                viewModel.EndMiles = miles;
        }

        private async void Job_Focused(object sender, FocusEventArgs e)
        {
            // ExpenseSession.Job picks the mode: the job search after a string-data reload, or the
            // autocomplete popup, shown, enabled and refreshed.
            if (ExpenseSession.Job)
            {
                await viewModel.FetchStringData();
                viewModel.CommandJobSearchView.Execute(null);
            }
            else
            {
                PopupAutoComplete.IsVisible = true;
                PopupAutoComplete.IsEnabled = true;
                PopupAutoComplete.RefreshCommand.Execute(null);
            }
            // The vendor popup flag then shows the popup; without it the popup stays hidden in job
            // mode, and the account-code popup just opened above stays open.
            if (viewModel.ShowVendorPopup == true)
            {
                PopupAutoComplete.IsVisible = viewModel.ShowVendorPopup;
                PopupAutoComplete.IsEnabled = viewModel.ShowVendorPopup;

            }
            else if (ExpenseSession.Job)
            {
                PopupAutoComplete.IsVisible = viewModel.ShowVendorPopup;
                PopupAutoComplete.IsEnabled = viewModel.ShowVendorPopup;
            }
        }

        private void SearchJob_Clicked(object sender, EventArgs e)
        {
            // Same mode switch as Job_Focused, without reloading string data first.
            if (ExpenseSession.Job)
            {
                viewModel.CommandJobSearchView.Execute(null);
            }
            else
            {
                PopupAutoComplete.IsVisible = true;
                PopupAutoComplete.IsEnabled = true;
                PopupAutoComplete.RefreshCommand.Execute(null);
            }
        }

        private async void RefreshJob_Clicked(object sender, EventArgs e)
        {
            if (ExpenseSession.Job)
            {
                // Both modes check connectivity first; the alerts shown here are not awaited.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlert("Network Connection", "Please check your internet connection", "OK");
                }
                else
                {
                    // Execute is not awaited, so "Updated" can show before the job list has
                    // reloaded.
                    viewModel.CommandRefreshJobSelection.Execute(null);

                    DisplayAlert("Refresh Job List", "Updated", "OK");
                }
            }
            else
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlert("Network Connection", "Please check your internet connection", "OK");
                }
                else
                {
                    // Awaited, so "Updated" shows once the account codes are in, or the failure instead.
                    try
                    {
                        await viewModel.GetAccountCode();
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Error", ex.Message, "OK");
                        return;
                    }

                    DisplayAlert("Refresh Account Code", "Updated", "OK");
                }

            }
        }
    }
}
