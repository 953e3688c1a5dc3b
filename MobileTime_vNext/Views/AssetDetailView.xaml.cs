/*
 * Code-behind for an asset detail page that forwards taps, focus and text changes to the
 * AssetDetailViewModel its caller supplies. Each appearance starts the view model and then
 * connects the geolocation service. Typing in the location entry filters vendors, and picking or
 * resetting a vendor updates the view model's destination. Saving pops the page only after the
 * view model reports the save as done.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetDetailView : ContentPage
    {
        AssetDetailViewModel viewModel;

        /// <summary>
        /// Resolved through DependencyService on every access rather than kept in a field.
        /// </summary>
        IGeolocationService GeolocationService => DependencyService.Get<IGeolocationService>();


        public AssetDetailView(AssetDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        protected override void OnAppearing()
        {
            // Runs on every return to the page, so the service is connected again each time.
            viewModel.OnAppearing();
            GeolocationService.ConnectService();
        }

        /// <summary>
        /// Write-only: replaces the view model and rebinds the page to it.
        /// </summary>
        public AssetDetailViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {

            // The save is awaited here, so IsSave is read once it is done. The page only pops
            // when the view model marks the save as done.
            if (viewModel.CommndSave.CanExecute(null))
            {
                await viewModel.SaveAndExit();
                if(viewModel.IsSave)
                    await Navigation.PopAsync();
            }
        }

        private void TxtDestinLocationName_Focused(object sender, FocusEventArgs e)
        {
            // Only with the popup flag set are vendors refreshed and the view model's alert text
            // shown; the alert is not awaited.
            if (viewModel.ShowPopup == true)
            {
                viewModel.UpdateVendors();
                DisplayAlert(viewModel.Title, viewModel.Message, viewModel.Cancel);
            }
        }

        private void ResetLocation_Clicked(object sender, EventArgs e)
        {
            // Clearing a non-empty entry also raises TextChanged, so vendors are filtered again on
            // an empty string.
            txtLocation.Text = "";
            viewModel.UpdateVendor(null);
        }

        private void TxtLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.FilterVendors(txtLocation.Text);
        }

        private void SearchJob_Clicked(object sender, EventArgs e)
        {
            // The search button and focusing the job entry both open the same job search.
            viewModel.CommandJobSearchView.Execute(null);
        }

        private void TxtJob_Focused(object sender, FocusEventArgs e)
        {
            viewModel.CommandJobSearchView.Execute(null);
        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandShowCusomerSearch.Execute(null);
        }

        /// <summary>
        /// A vendor picked from the list becomes the destination.
        /// </summary>
        private void VendorList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is Vendor vendor)
                viewModel.UpdateVendor(vendor);
        }
    }
}
