/*
 * Vendor search page whose handlers pass user actions to a VendorSearchViewModel, held in a field
 * that is set together with the BindingContext. Typing and pull-to-refresh both reload vendors
 * using the current search text, a tapped vendor goes to the select command, and the create button
 * runs the create command.
 */
using System;
using Xamarin.Forms;
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorSearchView : ContentPage
    {
        VendorSearchViewModel viewModel;

        /// <summary>
        /// Does nothing when the page reappears, so the list keeps its last results until the text
        /// changes or a refresh runs.
        /// </summary>
        protected override void OnAppearing()
        {
        }
        public VendorSearchView(VendorSearchViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Write-only: assigning replaces the BindingContext for the vendor search bindings.
        /// </summary>
        public VendorSearchViewModel ViewModel
        {
            set { this.BindingContext = viewModel = value; }
        }

        /// <summary>
        /// TextChanged fires on every keystroke, including when text is cleared to empty. Handle
        /// e.NewTextValue being empty.
        /// </summary>
        private void OnVendorSearch(object sender, TextChangedEventArgs e)
        {
            viewModel.CommandLoadVendors.Execute(e.NewTextValue);
        }

        private void OnCreate_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCreateVendor.Execute(null);
        }

        private void VendorList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selection events can carry a null item; the type test skips those, so only a real
            // Vendor reaches the command.
            if (e.SelectedItem is Vendor vendor)
                viewModel.CommandSelectVendor.Execute(vendor);
        }

        private void OnVendorList_Refreshing(object sender, EventArgs e)
        {
            viewModel.CommandLoadVendors.Execute(vendorSearch.Text);
        }
    }
}
