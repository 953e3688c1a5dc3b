using System;
using Xamarin.Forms;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleMileageView : ContentPage
    {
        /// <summary>
        /// Parameterless overload, alongside the one that takes a view model and a page service.
        /// </summary>
        public VehicleMileageView()
        {
        }

        protected override void OnAppearing()
        {
        }
        public VehicleMileageView(VehicleMileageViewModel viewModel, IPageService _pageService)
        {
 
        }

        /// <summary>
        /// Write-only: assigning replaces the BindingContext for the mileage form.
        /// </summary>
        public VehicleMileageViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }

        private void SearchVehicle_Clicked(object sender, EventArgs e)
        {

        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {

        }

        private void Save_Clicked(object sender, EventArgs e)
        {

        }

        private void BindablePicker_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void PickerVehicles_Focused(object sender, FocusEventArgs e)
        {

        }

        /// <summary>
        /// Fires on every switch change, in either direction. Check e.Value for the new state.
        /// </summary>
        private void EntOverride_Toggled(object sender, ToggledEventArgs e)
        {
         
        }
    }
}
