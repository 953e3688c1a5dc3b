/*
 * Vendor form page: the constructor keeps the given VendorDetailViewModel in a field and as the
 * BindingContext, and Save runs its CommandCreateVendor.
 */
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorDetailView : ContentPage
    {
        /// <summary>
        /// Assigned together with BindingContext in both the constructor and the setter, so Save
        /// runs the command of the model the form binds to.
        /// </summary>
        VendorDetailViewModel viewModel;

        public VendorDetailView(VendorDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Write-only: assigning sets the BindingContext that the vendor form binds to.
        /// </summary>
        public VendorDetailViewModel ViewModel
        {
            set { this.BindingContext = viewModel = value; }
        }
        private void OnSave_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCreateVendor.Execute(null);
        }
    }
}
