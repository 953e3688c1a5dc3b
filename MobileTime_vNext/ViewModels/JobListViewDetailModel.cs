/*
 * Backs the page that creates a new job for a chosen customer. A customer picked through
 * CustomerSearchView fills CustomerName and blanks the description. SavePressed then builds a Job
 * from that customer's address and coordinates, creates it on the server to get an id, stores it
 * in the local database, syncs, closes the page and raises JobListViewSaved.
 */
using System;
using System.Diagnostics;

using Xamarin.Forms;
using System.Windows.Input;

using MobileTime_vNext.Views;

using MobileTime_vNext.Models;

namespace MobileTime_vNext.ViewModels
{
    public class JobListViewDetailModel : BaseViewModel
    {
        String Logger = "MLkpjI";

        IPageService _PageService;

        JobsSearchViewModel viewModel;       

        /// <summary>
        /// Raised after a successful save, with this view model as the argument, so listeners can
        /// read CustomerName and JobDescription.
        /// </summary>
        public event EventHandler<JobListViewDetailModel> JobListViewSaved;

        public ICommand CommandCreateJob;
        public ICommand CommandCustomerSearchView;

        private String _CustomerName;
        public String CustomerName
        {
            get { return _CustomerName; }
            set { SetProperty(ref _CustomerName, value); } // If this value is changed, it will show on form.
        }

        private String _JobDescription;
        public String JobDescription
        {
            get { return _JobDescription; }
            set { SetProperty(ref _JobDescription, value); } // If this value is changed, it will show on form.
        }

        /// <summary>
        /// The property has no getter; SavePressed checks this field for null before building the
        /// job.
        /// </summary>
        private Customer _SelectedCustomer;

        private Boolean isLoading;
        public Boolean IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        private Boolean _AreButtonsEnabled;
        public Boolean AreButtonsEnabled
        {
            get { return _AreButtonsEnabled; }
            set { SetProperty(ref _AreButtonsEnabled, value); }
        }

        public JobListViewDetailModel(IPageService pageService)
        {
            Title = "Job Details";

            _PageService = pageService;

            JobDescription = "";
            CustomerName = "";
            AreButtonsEnabled = true;

            CommandCreateJob = new Command(SavePressed);
            CommandCustomerSearchView = new Command(CustomerSearchView);
        }

        /// <summary>
        /// Write-only; a new customer resets the description, and value must not be null, since its
        /// Name is read.
        /// </summary>
        public Customer SelectedCustomer
        {
            set {
                _SelectedCustomer = value;

                JobDescription = "";
                CustomerName = _SelectedCustomer.Name;
            }
        }

        /// <summary>
        /// A customer must be selected before saving. The job is created on the server, which gives
        /// its id, then kept on the phone.
        /// </summary>
        private async void SavePressed()
        {
            if (_SelectedCustomer == null)
            {
                await _PageService.DisplayAlert("Alert", "Please select Customer/Location Title", "OK");
                return;
            }
            // Checked before IsLoading is set, so with no connection the buttons stay enabled.
            if (!IsInternet())
            {
                CannotConnect();
                return;
            }
            IsLoading = true;
            AreButtonsEnabled = false;

            // The address and coordinates are copied from the customer, and SyncId is the tick
            // count of DateTime.Now when the job is built.
            var job = new Job
            {
                CustomerId = _SelectedCustomer.NameID,
                ShortDescription = _JobDescription,
                ADDRESS1 = _SelectedCustomer.Address1,
                ADDRESS2 = _SelectedCustomer.Address2,
                ZIP = _SelectedCustomer.Zip,
                CITY = _SelectedCustomer.City,
                STATE = _SelectedCustomer.State,
                Latitude = _SelectedCustomer.Latitude,
                Longitude = _SelectedCustomer.Longitude,
                StartTime = null,
                EndTime = null,
                Completed = 0,
                EmployeeId = null,
                Duration = null,
                WorkSummary = null,
                PayRate = 0.0,
                InvoiceNo = null,
                IsApproved = false,
                JobNotes = null,
                JobNotesSeen = null,
                SyncId = DateTime.Now.Ticks

            };

            try
            {
                // Called before the server call, so it runs while ID is still unset.
                job.Snapshot();

                // The server's result is cast to int; 0 is treated as a refusal and thrown, so the
                // catch shows it to the user.
                job.ID = (int)await ProjectStore.CreateProjectAsync(App.AuthToken, _SelectedCustomer.Name, _JobDescription);
                if (job.ID == 0)
                    throw new Exception("The server did not take the job.");

                // A positive id is taken as proof the insert succeeded. Only then does the job
                // sync, the page close and listeners get notified.
                if (App.Database.SaveJob(job).ID > 0)
                {

                    // Listeners are notified only after the sync and the page pop have finished.
                    await App.DataManager.StartSync(true);

                    await _PageService.PopAsync();

                    JobListViewSaved?.Invoke(this, this);

                }

            } catch (Exception e)
            {
                // Any failure, whether from the server, the database or the sync, re-enables the
                // form and reports the message.
                IsLoading = false;
                AreButtonsEnabled = true;

                Debug.Print("Error on saving job. "  + e.Message);
                await _PageService.DisplayAlert("Error!", "Error on saving job. " + e.Message, "OK");
            }
        }

        private async void CustomerSearchView()
        {
            var customerSearch = new CustomerSearchViewModel(_PageService);
            // The pick goes through the SelectedCustomer setter, so it also clears the
            // description.
            customerSearch.CustomerSelected += (source, customer) => SelectedCustomer = customer;
            await _PageService.PushNavigationAsync(new CustomerSearchView(customerSearch, _PageService));
        }

    }
}
