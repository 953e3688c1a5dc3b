/*
 * Backs an asset detail screen, exposing the asset, customer, job, location text and a loading
 * flag, each raising change notification through SetProperty. A customer can arrive as a
 * "CustomerSet" message from CustomerSearchViewModel or through the CustomerSelected event of a
 * search page this view model pushes itself. A job arrives the same way from a pushed
 * JobsSearchViewModel, and the save command hands off to SaveAndExit.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using MobileTime_vNext.Common;
using System.Collections.ObjectModel;
using MobileTime_vNext.Models;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;
using Plugin.Connectivity;

namespace MobileTime_vNext.ViewModels
{
    public partial class AssetDetailViewModel : BaseViewModel
    {
        public string Logger;

        public event EventHandler<Customer> AssetSaved;
        IPageService _pageService;

        public ICommand CommndSave;
        public ICommand CommandShowCusomerSearch;
        public ICommand CommandJobSearchView;

        Asset selectedAsset;
        public Asset SelectedAsset { get { return selectedAsset; } set { SetProperty(ref selectedAsset, value); } }
        Customer _SelectedCustomer;
        public Customer SelectedCustomer { get { return _SelectedCustomer; } set { SetProperty(ref _SelectedCustomer, value); } }
        string _LocationText;
        public string LocationText { get { return _LocationText; } set { SetProperty(ref _LocationText, value); } }
        Job _SelectedJob;
        public Job SelectedJob { get { return _SelectedJob; } set { SetProperty(ref _SelectedJob, value); } }
        bool isLoading;
        public bool IsLoading { get { return isLoading; } set { SetProperty(ref isLoading, value); } }
        public ObservableCollection<Customer> Customers { get; private set; }

        public AssetDetailViewModel(IPageService pageService)
        {
            _pageService = pageService;

            CommndSave = new Command(() => ExecuteSaveAssetCommand());
            CommandShowCusomerSearch = new Command(() => ShowCustomerSearchView());
            CommandJobSearchView = new Command(() => ShowJobSearchView());
            // Any CustomerSearchViewModel that sends "CustomerSet" with a Customer updates the
            // selection through SelectCustomer, with this instance as the subscriber key.
            MessagingCenter.Subscribe<CustomerSearchViewModel, Customer>(this, "CustomerSet", (sender, customer) =>
            {
                SelectCustomer(customer);
            });
        }

        void SelectCustomer(Customer customer)
        {
            // A null payload is ignored, keeping the earlier customer; OnCustomerSelected, by
            // contrast, assigns whatever it receives, including null.
            if (customer != null)
            {
                SelectedCustomer = customer;
            }
        }

        private async void ExecuteSaveAssetCommand()
        {
            await SaveAndExit();
        }

        private async void ShowCustomerSearchView()
        {
            try
            {
                // The handler is attached to the view model returned by this particular push, so
                // each tap wires a fresh search page; failures during the push show up as an alert
                // using the shared error and close texts.
                var vm = await _pageService.PushAsync<CustomerSearchViewModel>();
                vm.CustomerSelected += OnCustomerSelected;
            }
            catch(Exception ex)
            {
                await _pageService.DisplayAlert(CommonVariables.ErrorMessage, ex.Message, CommonVariables.CloseMessage);
            }
        }

        private async void ShowJobSearchView()
        {
            try
            {
                // The current customer, which may still be null, is passed to the job search as
                // its parameter.
                var vm = await _pageService.PushAsync<JobsSearchViewModel>(_SelectedCustomer);
                vm.JobSelected += OnJobSelected;
            }
            catch (Exception ex)
            {
                await _pageService.DisplayAlert(CommonVariables.ErrorMessage, ex.Message, CommonVariables.CloseMessage);
            }
        }

        void OnCustomerSelected(object source, Customer customer)
        {
            SelectedCustomer = customer;
        }

        void OnJobSelected(object source, Job job)
        {
            SelectedJob = job;
        }
    }
}
