using System;
using System.Diagnostics;

using Xamarin.Forms;
using System.Windows.Input;

using MobileTime_vNext.Views;

using MobileTime_vNext.Models;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// View model for creating a job under a chosen customer. The job copies the customer's address
    /// and coordinates.
    /// </summary>
    public class JobListViewDetailModel : BaseViewModel
    {
        String Logger = "MLkpjI";

        IPageService _PageService;

        JobsSearchViewModel viewModel;       

        public event EventHandler<JobListViewDetailModel> JobListViewSaved;

        public ICommand CommandCreateJob;
        public ICommand CommandCustomerSearchView;

        private String _CustomerName;
        public String CustomerName
        {
            set { SetProperty(ref _CustomerName, value); } // If this value is changed, it will show on form.
        }

        private String _JobDescription;
        public String JobDescription
        {
            set { SetProperty(ref _JobDescription, value); } // If this value is changed, it will show on form.
        }

        private Customer _SelectedCustomer;

        private Boolean isLoading;
        public Boolean IsLoading
        {
            set { SetProperty(ref isLoading, value); }
        }

        private Boolean _AreButtonsEnabled;
        public Boolean AreButtonsEnabled
        {
            set { SetProperty(ref _AreButtonsEnabled, value); }
        }

        public JobListViewDetailModel(IPageService pageService)
        {
            Title = "Job Details";

            _PageService = pageService;

            JobDescription = "";
            CustomerName = "";

            CommandCreateJob = new Command(SavePressed);
            CommandCustomerSearchView = new Command(CustomerSearchView);
        }

        /// <summary>
        /// The value must not be null, because Name is read straight away. Changing the customer
        /// clears the description.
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
        /// A customer must be selected before saving. Otherwise building the job throws outside the
        /// try block.
        /// </summary>
        private async void SavePressed()
        {

            var job = new Job
            {
                CustomerId = _SelectedCustomer.Id,
                JobName = _JobDescription,
                AddressLine1 = _SelectedCustomer.AddressLine1,
                AddressLine2 = _SelectedCustomer.AddressLine2,
                AddressZip = _SelectedCustomer.AddressZip,
                AddressCity = _SelectedCustomer.AddressCity,
                AddressState = _SelectedCustomer.AddressState,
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
                // The snapshot is taken before saving, so the stored state reflects the fields set
                // above.
                job.Snapshot();

                // A positive id is taken as proof the insert succeeded. Only then does the job
                // sync, the modal close and listeners get notified.
                if (App.Database.SaveJob(job).Id > 0)
                {

                    ISyncManager connManager = App.DataManager;

                    await connManager.StartSync(true);

                    await _PageService.PopModalAsync();

                    JobListViewSaved?.Invoke(this, this);

                }

            } catch (Exception e)
            {
                IsLoading = false;
                AreButtonsEnabled = true;

                Debug.Print("Error on saving job. "  + e.Message);
            }
        }

        private async void CustomerSearchView()
        {
            await _PageService.PushNavigationAsync(new CustomerSearchView(_SelectedCustomer));
        }

    }
}
