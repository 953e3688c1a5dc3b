using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorDetailView : ContentPage
    {
        public VendorDetailView(VendorDetailViewModel viewModel)
        {

        }

        /// <summary>
        /// Write-only: assigning sets the BindingContext that the vendor form binds to.
        /// </summary>
        public VendorDetailViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }
        private void OnSave_Clicked(object sender, EventArgs e)
        {

        }
    }
}
