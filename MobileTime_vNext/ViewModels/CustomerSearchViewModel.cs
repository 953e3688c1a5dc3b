using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using MobileTime_vNext.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    public class CustomerSearchViewModel : BaseViewModel
    {
        public string Logger;
        IPageService                _PageService;

        public event EventHandler<Customer> CustomerSelected;
        List<Customer> _CustomerSearchCache;
        Customer _SelectedCustomer;
        int _searchCount;
        public ICommand CommandFilterCompany;
        public ICommand CommandSelectCustomer;
        public ICommand CommandRefreshCustomer;
        public ObservableCollection<Customer> Customers    { get; private set; }

        /// <summary>
        /// The page service used for navigation and alerts.
        /// </summary>
        public IPageService PageService { set { _PageService = value; } }


        public CustomerSearchViewModel( IPageService pageService)
        {
            _PageService = pageService;

            CommandFilterCompany    = new Command<string>(LoadCustomerFromSearch);
            CommandSelectCustomer   = new Command<Customer>(SelectCustomerCommand);
            CommandRefreshCustomer  = new Command<string>(RefreshCustomerCommand);
        }


        #region Selected Listview Command by Customer
        void SelectCustomer(Customer customer)
        {
            CustomerSelected?.Invoke(this, customer);
        }
        #endregion


        #region Interface for Listvew

        /// <summary>
        /// Setting the property immediately raises CustomerSelected with the new value, including
        /// null.
        /// </summary>
        public Customer SelectedCustomer
        {
            set 
            { 
                _SelectedCustomer = value;
                SelectCustomer(value); 
            }
        }

        #endregion


        #region Command FilterCompany
        private async void LoadCustomerFromSearch(string filter)
        {
            //Load the company that matches your filter 
            //This function will fire when the user taps Search button on the Search tab and filter the companies that match your criteria
            IsBusy = true;
            var search = ++_searchCount;
            var _dataRequestStopWatch = StopWatchLogging.GetNewStopWatch();
            try
            {

                var _CustomerManager                = new CustomerManager();
                var searchResult                    = await _CustomerManager.LoadCustomersCurrentLocationAsync(filter);
                // A search that a newer one overtook shows nothing.
                if (search != _searchCount)
                    return;
                // A new collection is assigned each search rather than filling the existing one.
                Customers                           = new ObservableCollection<Customer>(searchResult);

                
                var elapsedTime                     = StopWatchLogging.GetElapstedStopWatch(_dataRequestStopWatch);
                
             
                _ = ActivityLogger.WriteTraceAsync("Info", Logger, $"elapsed Time({elapsedTime}), Customer Web Service({App.MobileTimeSvc}GetCustomers),fromSearch({filter})");
                OnPropertyChanged(nameof(Customers));
            }
            catch (Exception eX)
            {
                // Errors are logged and reported here so the async void method does not let them
                // escape to the caller.
                await ActivityLogger.WriteErrorAsync("Error", Logger, eX.Message, eX.StackTrace);
            }
            finally
            {
                // Runs on success or failure so the busy indicator is cleared once the newest search ends.
                if (search == _searchCount)
                    IsBusy = false;
                _dataRequestStopWatch = null;
            }
        }
        #endregion

        private void SelectCustomerCommand(Customer vm)
        {
            SelectedCustomer = vm;
        }

        #region RefresCustomers
        /// <summary>
        /// Not awaited: the refresh returns before the reload finishes; of overlapping calls only the
        /// newest replaces Customers.
        /// </summary>
        private void RefreshCustomerCommand(string filter)
        {
            LoadCustomerFromSearch(filter);
        }
        #endregion
    }
}
