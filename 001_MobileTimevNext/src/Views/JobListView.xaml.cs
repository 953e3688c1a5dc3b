using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobListView : ContentPage
    {
        public JobListView()
        {
        }
        public JobListView(JobListViewModel viewmodel)
        {
        }
        public JobListViewModel ViewModel
        {
            // Write-only: assigning replaces the page's BindingContext, so bindings in the markup
            // resolve against the new view model from then on.
            set { this.BindingContext = value; }
        }
        private void JobList_Refreshing(object sender, EventArgs e)
        {

        }

        private void Customer_Focused(object sender, FocusEventArgs e)
        {
        }

        private void SearchCustomer_Clicked(object sender, EventArgs e)
        {

        }

        private void OnAddJob_Click(object sender, EventArgs e)
        {

        }

        private void ListItems_Refreshing(object sender, EventArgs e)
        {

        }
    }
}
