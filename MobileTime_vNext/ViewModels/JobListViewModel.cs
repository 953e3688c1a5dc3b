using MobileTime_vNext.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using MobileTime_vNext.Models;
using System.Linq;
using Application = Xamarin.Forms.Application;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Lists jobs from a local cache filtered by a typed customer name or a picked customer, and
    /// opens job cards. Commands are public fields, not properties, so XAML bindings cannot reach
    /// them.
    /// </summary>
    public class JobListViewModel : BaseViewModel
    {
        /// <summary>
        /// Logger file name constant
        /// </summary>
        private string Logger { get; set; } = "JobListViewModel";

        #region Private Fields

        public ICommand CommandCustomerSearchView;
        public ICommand CommandJobSearch;
        public ICommand CommandAddNewJob;
        public ICommand CommandListRefresh;

        private IPageService _pageService;
        private Models.Customer _SelectedCustomer;
        private string _CustomerName;
        private bool _CanCreateJob;
        private bool _IsNotEmptyData;
        private bool _isDataLoaded;

        private List<Models.Customer> _CustomerSearchCache;
        private List<Models.Job> _JobSearchCache;

        #endregion

        #region Private Properties

        private ObservableCollection<Models.Customer> _Customers;
        private ObservableCollection<Models.Job> _Jobs;

        #endregion

        #region Public Properties

        /// <summary>
        /// Customer name entered to filter the jobs
        /// </summary>
        public string CustomerName
        {
            get { return _CustomerName; }
            set { _CustomerName = value; OnPropertyChanged(); }
        }

        public bool CanCreateJob
        {
            get { return _CanCreateJob; }
            set { _CanCreateJob = value; OnPropertyChanged(); }
        }
        public bool IsNotEmptyData
        {
            get { return _IsNotEmptyData; }
            set { _IsNotEmptyData = value; OnPropertyChanged(); }
        }

        public ObservableCollection<Models.Customer> Customers
        {
            get { return _Customers; }
            private set { _Customers = value; OnPropertyChanged(); }
        }
        public ObservableCollection<Models.Job> Jobs
        {
            get { return _Jobs; }
            private set { _Jobs = value; OnPropertyChanged(); }
        }

        #endregion

        #region Constructor

        public JobListViewModel(IPageService pageService)
        {
            _pageService = pageService;
            // Assiging the commands
            CommandListRefresh = new Command(() => SearchJob(CustomerName));
            CommandJobSearch = new Command<string>(SearchJob);
            CommandCustomerSearchView = new Command(async () => await GetAllCustomer());
            CommandAddNewJob = new Command(async () => await ShowJobCardPage());

            // Written to the backing fields so that construction raises no PropertyChanged before
            // the view is bound.
            _CustomerName = Settings.LastInput;
            _CanCreateJob = Settings.IsJobRosterEnabled;
        }

        #endregion

        #region Event Handlers

        private void SelectCustomer(Models.Customer customer)
        {
            _SelectedCustomer = customer;
            CustomerName = customer.Name;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles the customer search request
        /// </summary>
        private async void SearchCustomer()
        {
            string filter = CustomerName;
            try
            {
                // Clear the selected customer and list all jobs if no name is entered
                if (string.IsNullOrWhiteSpace(CustomerName))
                {
                    // An empty name also drops the picked customer, so the job list is shown
                    // unfiltered again.
                    _SelectedCustomer = null;
                    SearchJob(filter);
                    return;
                }
                // Checking for the internet connectivity
                else if (!IsInternet())
                {
                    CannotConnect();
                    return;
                }

                // Pick the customer; the job list is then filtered by it
                var customerSearch = new CustomerSearchViewModel(_pageService);
                customerSearch.CustomerSelected += CustomerLVItemTapped;
                await _pageService.PushAsync(new CustomerSearchView(customerSearch, _pageService));
            }
            catch
            {
                HideLoader();
                LogWriter.AppendText(Logger + ": An error occurred while fetching customer. Time: " + DateTime.Now);
                await App.Current.MainPage.DisplayAlert("Error!", "An error occurred. Please try again.\nMessage: Not able to find record", "OK");
            }
        }

        /// <summary>
        /// Searches the list of jobs
        /// </summary>
        private async void SearchJob(string filter)
        {
            try
            {
                // Checking for the internet connectivity
                if (!IsInternet())
                {
                    CannotConnect();
                    return;
                }

                // Display a loader
                ShowLoader();

                // Filter the cached jobs by the selected customer or the entered name
                var jobSearch = new ObservableCollection<Models.Job>();
                // Copies the cache so filtering never changes it. The cache holds every job and is
                // fetched once, or again after a job was added.
                _JobSearchCache = _JobSearchCache ?? await JobStore.GetJobsAsync(App.AuthToken, "", "", "");
                var fromCache = _JobSearchCache.ToList();

                // The filter follows the current CustomerName, not the filter argument, so a
                // command parameter only matters through the text already bound.
                if (!string.IsNullOrWhiteSpace(CustomerName))
                {
                    // A picked customer matches on ID. Typed text only matches jobs with no
                    // CustomerId, by case-insensitive substring of Name or Address, e.g. "oak"
                    // matches the address "12 Oak St". A null Name or Address throws.
                    if (_SelectedCustomer != null)
                        fromCache = fromCache.Where(x => x.CustomerId == _SelectedCustomer.NameID).ToList();
                    else
                        fromCache = fromCache.Where(x =>
                            x.CustomerId == null &&
                            (
                                x.Name.ToLower().Contains(CustomerName.ToLower())
                                || x.ADDRESS1.ToLower().Contains(CustomerName.ToLower())
                            )
                        ).ToList();
                }
                else
                {
                    ((Command)CommandListRefresh).ChangeCanExecute();
                }

                foreach (var item in fromCache)
                {
                    jobSearch.Add(item);
                }

                // A new collection is assigned so the setter raises PropertyChanged and the list
                // view rebinds once, not once per Add.
                Jobs = jobSearch;

                IsNotEmptyData = Jobs.Any();
            }
            catch (Exception ex)
            {
                LogWriter.AppendText(Logger + ": An error occurred while fetching customer. Time: " + DateTime.Now);
                await App.Current.MainPage.DisplayAlert("Error!", "An error occurred. Please try again.\nMessage: Not able to find record", "OK");
            }

            // Hide loader
            HideLoader();
        }

        /// <summary>
        /// Navigates to the page to create a new job
        /// </summary>
        private async Task ShowJobCardPage(JobListViewDetailModel job = null)
        {
            // Opens the tapped job, or a new job for the selected customer, which may be null.
            await _pageService.PushAsync(job != null ? new JobListViewDetail(job) : _pageService.NewJobPage(_SelectedCustomer, JobSaved));
        }

        /// <summary>
        /// A new job is listed once the jobs are fetched again.
        /// </summary>
        private void JobSaved(object source, JobListViewDetailModel job)
        {
            _JobSearchCache = null;
            SearchJob(CustomerName);
        }

        /// <summary>
        /// Fetches all the customers to search for them
        /// </summary>
        /// <returns></returns>
        private async Task GetAllCustomer()
        {
            // Customers are fetched once per view model. Later calls reuse the cache, and only a
            // successful fetch sets the flag.
            if (_isDataLoaded == false)
            {
                // Checking for the internet connnectivity
                if (IsInternet() == false)
                {
                    _isDataLoaded = false;
                    CannotConnect();
                    return;
                }

                // Display a loader until customers are fetched
                ShowLoader();
                // The server call runs on a worker thread so the UI stays responsive. If it
                // throws, the loader is hidden and the error alert shown.
                try
                {
                    _CustomerSearchCache = await Task.Run(() => CommonMethods.GetCustomerAPIDataFromServer());
                }
                catch
                {
                    HideLoader();
                    LogWriter.AppendText(Logger + ": An error occurred while fetching customer. Time: " + DateTime.Now);
                    await App.Current.MainPage.DisplayAlert("Error!", "An error occurred. Please try again.\nMessage: Not able to find record", "OK");
                    return;
                }
                HideLoader();
                _isDataLoaded = true;
            }

            // Async void, so this returns at the first await and its errors are handled inside it.
            SearchCustomer();
        }
        #endregion

        #region Auxiliary method

        /// <summary>
        /// Opens the job card of the tapped job
        /// </summary>
        private void JobLVItemTapped(object source, JobListViewDetailModel job)
        {
            try
            {
                // Not awaited, so errors from the navigation task are not caught here.
                ShowJobCardPage(job);
            }
            catch (Exception ex)
            {

            }
        }

        private void CustomerLVItemTapped(object source, Models.Customer customer)
        {
            try
            {
                SelectCustomer(customer);
                // The customer picker page is closed after the choice. The pop is not awaited.
                _pageService.PopAsync();
            }
            catch
            {

            }
        }
        #endregion
    }
}
