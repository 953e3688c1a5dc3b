/*
 * Code-behind for a customer picker page whose view model and page service both come from the
 * opener. The list is filtered by company on every text change and on each appearance, with null
 * text sent as an empty string. Selecting a customer runs the view model's select command; cancel
 * just pops the page.
 */
using System;
using System.Linq;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTime_vNext.Models;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSearchView : ContentPage
    {
        CustomerSearchViewModel viewModel;

        public CustomerSearchView(CustomerSearchViewModel _viewModel, IPageService pageService)
        {
            InitializeComponent();

            BindingContext = this.viewModel = _viewModel;
            // The opener's page service is stored on the view model; _viewModel must not be null
            // here.
            viewModel.PageService = pageService;
        }

        protected override void OnAppearing()
        {
            viewModel.CommandFilterCompany.Execute(customerSearch.Text ?? "");
        }

        public CustomerSearchViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        private async void CustomerList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The picker closes once the opener has the customer, unless the opener closed it.
            if (e.SelectedItem is Customer customer)
            {
                viewModel.CommandSelectCustomer.Execute(customer);
                // Checking the stack top keeps this from popping the page beneath when the select
                // command already removed this one.
                if (Navigation.NavigationStack.LastOrDefault() == this)
                    await Navigation.PopAsync();
            }
        }

        private void OnCustomerSearch(object sender, TextChangedEventArgs e)
        {
            viewModel.CommandFilterCompany.Execute(e.NewTextValue ?? "");
        }

        private async void OnCancelClick(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void OnCustomerList_Refreshing(object sender, EventArgs e)
        {
            // The current search text is passed along so the reloaded list stays filtered.
            viewModel.CommandRefreshCustomer.Execute(customerSearch.Text ?? "");
        }
    }
}
