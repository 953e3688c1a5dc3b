/*
 * Code-behind for a job list page that passes its UI events to the JobListViewModel held as its
 * BindingContext. Page appearance and both refresh handlers run the list refresh command. Focusing
 * the customer field or tapping its search button opens customer search, and the add button runs
 * the add-job command.
 */
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListView : ContentPage
    {
        /// <summary>
        /// Without an injected view model, the page builds its own with a new PageService. The
        /// other constructor uses the one the caller supplies.
        /// </summary>
        public JobListView()
        {
            InitializeComponent();
            BindingContext = new JobListViewModel(new PageService());
        }
        public JobListView(JobListViewModel viewmodel)
        {
            InitializeComponent();
            BindingContext = viewmodel;
        }

        /// <summary>
        /// The cast runs on every access, so assigning a BindingContext of another type makes every
        /// handler throw.
        /// </summary>
        JobListViewModel viewModel => (JobListViewModel)BindingContext;

        /// <summary>
        /// The list follows the customer picked or the job added while the page was covered.
        /// </summary>
        protected override void OnAppearing()
        {
            viewModel.CommandListRefresh.Execute(null);
        }
        public JobListViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }
        private void JobList_Refreshing(object sender, EventArgs e)
        {
            viewModel.CommandListRefresh.Execute(null);
        }

        /// <summary>
        /// Focusing the customer field runs the same command as the search button.
        /// </summary>
        private void Customer_Focused(object sender, FocusEventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandCustomerSearchView.Execute(null);
        }

        private void OnAddJob_Click(object sender, EventArgs e)
        {
            viewModel.CommandAddNewJob.Execute(null);
        }

        private void ListItems_Refreshing(object sender, EventArgs e)
        {
            viewModel.CommandListRefresh.Execute(null);
        }
    }
}
