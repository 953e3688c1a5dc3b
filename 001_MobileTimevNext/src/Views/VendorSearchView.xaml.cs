using System;
using Xamarin.Forms;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorSearchView : ContentPage
    {
        protected override void OnAppearing()
        {
        }
        public VendorSearchView(VendorSearchViewModel viewModel)
        {

        }

        /// <summary>
        /// Write-only: assigning replaces the BindingContext for the vendor search bindings.
        /// </summary>
        public VendorSearchViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }

        /// <summary>
        /// TextChanged fires on every keystroke, including when text is cleared to empty. Handle
        /// e.NewTextValue being empty.
        /// </summary>
        private void OnVendorSearch(object sender, TextChangedEventArgs e)
        {
        }

        private void OnCreate_Clicked(object sender, EventArgs e)
        {

        }

        private void VendorList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void OnVendorList_Refreshing(object sender, EventArgs e)
        {

        }
    }
}
