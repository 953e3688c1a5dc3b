using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobSearchView : ContentPage
    {
        /// <summary>
        /// Runs each time the page becomes visible, not just the first time, so returning to this
        /// page puts focus back in the search box.
        /// </summary>
        protected override void OnAppearing()
        {
            searchEntry.Focus();
        }

        /// <summary>
        /// Write-only: assigning replaces the BindingContext used by the job search bindings.
        /// </summary>
        public JobsSearchViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }
        public JobSearchView(JobsSearchViewModel viewModel, IPageService pageService)
        {

        }

        private void JobList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void OnJobSearch(object sender, TextChangedEventArgs e)
        {
        }

        private void CreateJob_Clicked(object sender, EventArgs e)
        {

        }

        private void OnCancelClick(object sender, EventArgs e)
        {
        }
    }
}
