/*
 * Hosts the job punch-in form: the caller supplies the view model and page service, and every
 * button and focus event is forwarded to a view model command or method. Saving is the only
 * handler with its own logic: it stops when offline and warns about a completed job before running
 * the save command.
 */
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

        public JobInView(JobInViewModel viewModel, IPageService pageService)
        {
            InitializeComponent();
            this.viewModel = viewModel;

            BindingContext = this.viewModel;

            // Set after binding, so the view model holds the caller's page service before any
            // handler can run one of its commands.
            viewModel.PageService = pageService;
        }

        public JobInViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        #region Event Handlers
        private void Logout_Clicked(object sender, EventArgs e)
        {
            viewModel.Logout();
        }

        /// <summary>
        /// Focusing the customer entry opens the same customer search as SearchCustomer_Clicked,
        /// just as job focus and SearchJob_Clicked share the job search command.
        /// </summary>
        private void Customer_Focused(object sender, FocusEventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private async void Job_Focused(object sender, FocusEventArgs e)
        {
            viewModel.CommandJobSearchView.Execute(null);
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // The connection check comes first; the view model's save validates and punches.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Network Connection", "Please check Internet Connection", "OK");
                return;
            }

            // A completed job only triggers a warning; saving goes on.
            if (viewModel.SelectedJob?.Completed > 0)
            {
                await DisplayAlert("", "This job is marked as complete", "OK");
            }

            // ICommand.Execute returns nothing, so this handler does not wait for the save to
            // finish.
            viewModel.CommandSaveJob.Execute(null);
        }
        #endregion

        private async void OnJobExpense_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandJobExpense.Execute(null);
        }

        private async void OnMaterialList_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandMaterialListView.Execute(null);
        }

        private async void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private async void SearchJob_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandJobSearchView.Execute(null);
        }
    }
}
