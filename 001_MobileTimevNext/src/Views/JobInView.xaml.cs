using System;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using MobileTime_vNext.Models;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobInView : ContentPage
    {
        #region Private/Public Properties

        /// <summary>
        /// Set once from the constructor or via the ViewModel setter; the page service is attached
        /// only in the constructor.
        /// </summary>
        JobInViewModel viewModel;
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public JobInView(JobInViewModel viewModel, IPageService pageService)
        {
            InitializeComponent();
            this.viewModel = viewModel;

            BindingContext = this.viewModel;

            viewModel.PageService = pageService;
        }

        public JobInViewModel ViewModel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        #region Event Handlers
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Logout_Clicked(object sender, EventArgs e)
        {
            viewModel.Logout();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Customer_Focused(object sender, FocusEventArgs e)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void Job_Focused(object sender, FocusEventArgs e)
        {
            await viewModel.FetchStringData();
            viewModel.OpenSearchCommand.Execute(null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void Save_Clicked(object sender, EventArgs e)
        {
            // Loaded is raised for the whole save and lowered on every path that returns early,
            // except just after a successful punch-in.
            viewModel.Loaded = true;

            // iOS and Android both report "Mobile"; unknown platforms report "Desktop".
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    viewModel.Platform = "Mobile";
                    break;
                case Device.UWP:
                    viewModel.Platform = Device.UWP;
                    break;
                case Device.Windows:
                    viewModel.Platform = Device.Windows;
                    break;
                default:
                    viewModel.Platform = "Desktop";
                    break;
            }

            viewModel.ValidateJob();

            // The connection check comes after validation, so validation runs even offline.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Network Connection", "Please check Internet Connection", "OK");
                viewModel.Loaded = false;
                return;
            }

            // With the job flag, a customer and a job (IDs not 0) are required. Otherwise only an
            // account code is needed.
            if (AssetSession.Job)
            {
                if (viewModel.JobID == 0 || viewModel.CustomerID == 0)
                {
                    await DisplayAlert("", "Please select Customer and Job", "OK");
                    viewModel.Loaded = false;
                    return;
                }
            }
            else
            {
                if (viewModel.AccountID == 0)
                {
                    await DisplayAlert("", "Please select Account Code", "OK");
                    viewModel.Loaded = false;
                    return;
                }
            }

            // A completed job only triggers a warning; saving goes on.
            if (viewModel.JobStatus == true)
            {
                await DisplayAlert("", "This job is marked as complete", "OK");
            }

            // First press punches in and returns. Later presses punch out after a confirmation,
            // because punching out deletes the job's offline transactions.
            if (!viewModel.IsJobIn)
            {
                await viewModel.JobIn();

                // Re-reads the punch-in state so the next press moves on to punch-out.
                viewModel.GetJobIn();
                await DisplayAlert("Job Punch In", "Job successfully logged in.", "OK");
                return;
            }

            if (!viewModel.IsJobOut)
            {
                if (await DisplayAlert("Job Out", "Confirm job out. This will delete all of your offline transactions for this job.", "OK", "Cancel") == false)
                {
                    viewModel.Loaded = false;
                    return;
                }

                await viewModel.JobOut();

                await DisplayAlert("Job Punch Out", "Job has been successfully punched out", "OK");
            }
            viewModel.Loaded = false;
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void OnJobExpense_Clicked(object sender, EventArgs e)
        {
            await viewModel.AddExpense();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void OnMaterialList_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MaterialListView());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            // Toggles the customer popup. Data is fetched again when the popup is closed.
            if (viewModel.ShowCustomerPopup == true)
            {
                await viewModel.FetchStringData();
                viewModel.ShowCustomerPopup = false;
            }
            else
            {
                viewModel.ShowCustomerPopup = true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void SearchJob_Clicked(object sender, EventArgs e)
        {
            // Same job-flag choice as on the expense page, here taken from the asset session.
            if (AssetSession.Job)
            {
                await viewModel.FetchStringData();
                viewModel.OpenSearchCommand.Execute(null);
            }
            else
            {
                PopupAutoComplete.IsVisible = true;
                PopupAutoComplete.IsEnabled = true;
                PopupAutoComplete.RefreshCommand.Execute(null);
            }
        }
    }
}
