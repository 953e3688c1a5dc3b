/*
 * Code-behind for a job picker page bound to a JobsSearchViewModel. Each time the page appears, it
 * focuses the search box and filters by the box's current text, and every text change filters
 * again. Selecting a job hands it to the view model and pops the page, while cancel pops without
 * selecting.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobSearchView : ContentPage
    {
        protected override void OnAppearing()
        {
            searchEntry.Focus();
            // A null Text, such as an untouched box, becomes an empty filter instead of null.
            viewModel.CommandFilterJob.Execute(searchEntry.Text ?? "");
        }

        JobsSearchViewModel viewModel => (JobsSearchViewModel)BindingContext;

        public JobsSearchViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }
        public JobSearchView(JobsSearchViewModel viewModel, IPageService pageService)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        /// <summary>
        /// The picker closes once the opener has the job.
        /// </summary>
        private async void JobList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The pattern match skips a null selection or a non-Job item, so clearing the
            // selection does not pop the page.
            if (e.SelectedItem is Job job)
            {
                viewModel.CommandSelectJob.Execute(job);
                await Navigation.PopAsync();
            }
        }

        private void OnJobSearch(object sender, TextChangedEventArgs e)
        {
            viewModel.CommandFilterJob.Execute(e.NewTextValue ?? "");
        }

        private void CreateJob_Clicked(object sender, EventArgs e)
        {
            // Create job runs its command and leaves this page on the stack.
            viewModel.OnCreateJobClick.Execute(null);
        }

        private async void OnCancelClick(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
