/*
 * Code-behind for a vehicle mileage form that passes its events to the VehicleMileageViewModel
 * held as its BindingContext. The vehicle list loads lazily, on appearance and when the vehicle
 * picker gains focus, but only if the list is null or empty. The search button reloads it every
 * time. Picker changes, the override switch, customer search and save each run their own command.
 */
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
        /// The parameterless constructor chains to the main one and gives the view model its own
        /// PageService.
        /// </summary>
        public VehicleMileageView() : this(new VehicleMileageViewModel(new PageService()), new PageService())
        {
        }

        /// <summary>
        /// Binds the form (status check, offline mode) and loads the vehicles when none are listed.
        /// </summary>
        protected override void OnAppearing()
        {
            viewModel.CommandBindVehicleForm.Execute(null);
            if (viewModel.Vehicles == null || viewModel.Vehicles.Count == 0)
                viewModel.CommandLoadVehicles.Execute(null);
        }
        public VehicleMileageView(VehicleMileageViewModel viewModel, IPageService _pageService)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        VehicleMileageViewModel viewModel => (VehicleMileageViewModel)BindingContext;

        public VehicleMileageViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }

        private void SearchVehicle_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandLoadVehicles.Execute(null);
        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandSaveMileage.Execute(null);
        }

        private void BindablePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            viewModel.CommandVehicleChange.Execute(null);
        }

        private void PickerVehicles_Focused(object sender, FocusEventArgs e)
        {
            // This is the same check as in OnAppearing, so focusing the picker does not reload a
            // list that is already filled.
            if (viewModel.Vehicles == null || viewModel.Vehicles.Count == 0)
                viewModel.CommandLoadVehicles.Execute(null);
        }

        private void EntOverride_Toggled(object sender, ToggledEventArgs e)
        {
            // The switch's new state goes to the command as its parameter.
            viewModel.CommandOverrideToggled.Execute(e.Value);
        }
    }
}
