/*
 * Code-behind for a job-detail page: the constructor binds the JobListViewDetailModel it is given,
 * and each UI handler forwards to one of that model's commands with a null parameter, so the job
 * logic lives in the model.
 */
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListViewDetail : ContentPage
    {
        public JobListViewDetail(JobListViewDetailModel _viewModel)
        {
            InitializeComponent();
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Read fresh from BindingContext on every use, so handlers follow whichever model the
        /// ViewModel setter last assigned; a context of any other type makes the cast throw.
        /// </summary>
        JobListViewDetailModel viewModel => (JobListViewDetailModel)BindingContext;

        /// <summary>
        /// Write-only: assigning swaps the BindingContext, and existing bindings re-resolve against
        /// the new detail model.
        /// </summary>
        public JobListViewDetailModel ViewModel
        {
            set { this.BindingContext = value; }
        }
        private void Customer_Focused(object sender, FocusEventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private void Create_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCreateJob.Execute(null);
        }
    }
}
