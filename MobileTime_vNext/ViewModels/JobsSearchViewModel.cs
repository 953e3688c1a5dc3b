/*
 * Lists the jobs of one customer in the bindable Jobs collection and reports the user's pick
 * through the JobSelected event. CommandFilterJob and the new-job save callback both lead into
 * LoadJobsAsync. LoadJobsAsync chooses between the cached unfiltered list and a server request
 * through JobDataAccess, then rebuilds Jobs and IsNotEmptyData. The cache is state shared across
 * loads: an empty filter writes it, an ID-prefix filter reads it, and saving a new job clears it
 * so the next load goes to the server. OnAddFavourite builds an action sheet from configured list
 * values and page-button settings and hands it to the page service.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Job search for one customer, backed by an in-memory cache of the last unfiltered result set; the server
    /// is queried only when the cache is empty or a filter finds no local match.
    /// </summary>
    public class JobsSearchViewModel : BaseViewModel
    {
        private string Logger = "JobsSearchViewModel";
        private IPageService _pageService;
        /// <summary>
        /// _customer and _SelectedCustomer both hold the constructor's customer. _customer goes to
        /// the new-job page, and _SelectedCustomer supplies the name and number of each search
        /// request.
        /// </summary>
        private Customer _customer;

        public ICommand CommandFilterJob;
        public ICommand CommandSelectJob;
        public ICommand OnCreateJobClick;
        
        Job _SelectedJob;
        bool _CanCreateJob;
        string _CustomerName;
        bool _IsNotEmptyData;
        Customer _SelectedCustomer;
        /// <summary>
        /// Null until the first unfiltered load completes, and set back to null after a job is
        /// saved, which sends the next load to the server.
        /// </summary>
        List<Job> _JobSearchCache;
        JobDataAccess _JobDA = new JobDataAccess();

        #region Properties
        public event EventHandler<Job> JobSelected;
        public bool CanCreateJob { get => _CanCreateJob; set { SetProperty(ref _CanCreateJob, value, "CanCreateJob"); } }
        public string CustomerName { get => _CustomerName; set { SetProperty(ref _CustomerName, value, "CustomerName"); } }
        public bool IsNotEmptyData { get => _IsNotEmptyData; set { SetProperty(ref _IsNotEmptyData, value, "IsNotEmptyData"); } }

        void SelectCustomer(Customer customer)
        {
            _SelectedCustomer = customer;
            // customer.Name is read here, so a null customer makes the constructor throw.
            CustomerName = customer.Name;
        }
        public ObservableCollection<Job> Jobs { get; private set; }
        #endregion

        public JobsSearchViewModel(Customer customer, IPageService pageService)
        {
            Debug.WriteLine("Search");
            _pageService = pageService; _customer = customer;
            SelectCustomer(customer);
            // Read once at construction, so a later change to the roster setting does not update
            // this view model.
            CanCreateJob = Settings.IsJobRosterEnabled;

            Jobs = new ObservableCollection<Job>();
            CommandFilterJob = new Command<string>(async (filter) =>
            {
                await LoadJobsAsync(filter);
            });
            CommandSelectJob = new Command<Job>((item) =>
            {
                SelectJob(item);
            });
            OnCreateJobClick = new Command(async () =>
            {
                // OnJobListViewSaved is handed to the new job page as the callback that clears the
                // cache and reloads the list.
                await _pageService.PushAsync(_pageService.NewJobPage(_customer, OnJobListViewSaved));
            });
        }
        /// <summary>
        /// Stores the job and raises JobSelected with the same item. This path writes the field
        /// directly rather than going through the SelectedJob setter.
        /// </summary>
        void SelectJob(Job job)
        {
            _SelectedJob = job;
            OnJobSelected(job);
        }
        public Job SelectedJob { set { SetProperty(ref _SelectedJob, value, "SelectedJob"); } }
        void OnJobSelected(Job job)
        {
            JobSelected?.Invoke(this, job);
        }

        /// <summary>
        /// A job created from here is listed once the search reloads from the server.
        /// </summary>
        async void OnJobListViewSaved(object source, JobListViewDetailModel job)
        {
            // Without clearing the cache first, LoadJobsAsync("") would only redisplay the cached
            // list, and the new job would not appear.
            _JobSearchCache = null;
            await LoadJobsAsync("");
        }

        /// <summary>
        /// Rebuilds Jobs from the cache or the server. Exceptions are written to debug output and
        /// shown in an alert; IsBusy is reset by the finally block.
        /// </summary>
        async Task LoadJobsAsync(string filter)
        {
            IsBusy = true;
            try
            {
                List<Job> job_data;
                bool reload = false;
                // The request is built on every load but sent only when the cache cannot answer.
                // The customer name is trimmed so surrounding spaces do not reach the server.
                JobSearchModel request = new JobSearchModel();
                request.Link = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.APISettings.Link);
                request.Version = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.APISettings.ApiVersion);
                request.TierId = _CL.User.UserItemList.Tier.Id;
                request.CustomerName = _SelectedCustomer.Name.Trim();
                request.CustomerNumber = _SelectedCustomer.NameID;

                if (filter != "")
                {
                    // request.Filter matters only for the server request below; the local match
                    // uses the raw filter text.
                    request.Filter = _JobDA.GetFilter((filter == "Text" ? string.Format("JobText={0}", filter) : filter));

                    // Local filtering is a case-insensitive prefix match on the ID: filter "12"
                    // keeps IDs 12, 120 and 1234 but not 312. With no cache yet, the empty list
                    // gives an empty result, which forces the server call.
                    var filtered_data = from x in _JobSearchCache ?? new List<Job>()
                                        where x.ID.ToString().StartsWith(filter, StringComparison.OrdinalIgnoreCase)
                                        select x;
                    job_data = filtered_data.ToList();
                }
                else
                    job_data = _JobSearchCache;

                // The server is asked when nothing has been cached yet, or when a non-empty filter
                // found no cached match. An empty filter with a cache present never goes to the
                // server.
                if (_JobSearchCache == null || (filter != "" && job_data.Count == 0))
                {
                    // When _CL.DataSyncCheck does not pass, an alert is shown instead and job_data
                    // keeps what the local step produced.
                    if (_CL.ValidateBoolean(_CL.DataSyncCheck()))
                        job_data = await _JobDA.GetJobsAsync(request);
                    else
                    {
                        // The message names SystemAlias when ImportFilterTableName is "ERP" and
                        // otherwise names the table itself, followed by "search" and the page
                        // alias.
                        var alertMesssage = new AlertMessage
                        {
                            Title = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageNameAlias + " Search"),
                            Message = string.Format(@"TimeMap is unable to make a connection with {0} and cannot {1} {2}. Please contact your administrator if the problem continues.", (_CL.User.UserEnvironment.FunctionSetting.General.ClientFilter.ImportFilterTableName == "ERP" ? _CL.User.UserEnvironment.FunctionSetting.General.SystemAlias : _CL.User.UserEnvironment.FunctionSetting.General.ClientFilter.ImportFilterTableName), "search", _CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageNameAlias),
                            Cancel = "OK",
                            Icon = string.Format(@"{0}images/notification.png", _CL.User.UserEnvironment.FunctionSetting.General.CompanyLogoURL)
                        };
                        await _pageService.DisplayAlert(alertMesssage.Title, alertMesssage.Message, alertMesssage.Cancel);
                    }
                }

                // Only when the detail page shows the done checkbox is the list passed through
                // AddChecked, with the default taken from the DisplayDoneJob setting.
                if (_CL.User.UserEnvironment.FunctionSetting.Job.DetailPageDisplay.DisplayDoneCheckbox)
                    job_data = _JobDA.AddChecked(job_data, _CL.IsChecked(_CL.User.UserEnvironment.FunctionSetting.Job.DisplayDoneJob.DefaultValue));

                // Jobs is cleared only once the lookup is back, so two loads running at once
                // do not both append.
                Jobs.Clear();
                {
                    foreach (var item in job_data)
                    {
                        Jobs.Add(item);
                    }
                }
                // IsNotEmptyData follows the rebuilt collection, so it is false after any load
                // that yields no jobs.
                IsNotEmptyData = Jobs.Count > 0;
                // Only an unfiltered result replaces the cache, so a later empty filter shows
                // every job again.
                if (filter == "")
                    _JobSearchCache = job_data;
            }
            catch (Exception ex)
            {
                // Any exception in the lookup, server call or list rebuild ends here with the same
                // generic alert, and the cache keeps its earlier value.
                Debug.WriteLine(ex);
                await _pageService.DisplayAlert("Error!", "An error occurred. Please try again.\nMessage: Not able to find record", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds an action sheet for adding the given job as a favourite and passes it to the page
        /// service, with the job as Data.
        /// </summary>
        void OnAddFavourite(object source, JobListViewDetailModel job)
        {
            var MyArray = _CL.GetStringArray(_CL.User.UserEnvironment.FunctionSetting.General.ListValues.DefaultValues);
            // If "Favourite" is absent from the configured list, IndexOf returns -1 and no entry
            // is renamed.
            var IndexOf = Array.IndexOf(MyArray, "Favourite");
            if (IndexOf >= 0)
                MyArray[IndexOf] = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageButtons.FavouriteButtonName);

            // With a PageNameAlias of "Task", Title is "Add Favourite Job - Task" and Destruction
            // is "No Task, Do Not Add". An empty alias gives "Add Favourite Job". Selected carries
            // the same configured name that replaced "Favourite" in the button list.
            AlertActionSheetModel actionSheetModel = new AlertActionSheetModel()
            {
                Source = "JobsSearchViewModel",
                Title = _CL.ValidateNullEmpty(string.Format("Add Favourite Job{0}", (_CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageNameAlias == "" ? "" : string.Format(" - {0}", _CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageNameAlias)))),
                Message = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageButtons.FavouriteMessage),
                Destruction = string.Format("No {0}, Do Not Add", _CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageNameAlias),
                Cancel = "",
                Button = MyArray,
                Selected = _CL.ValidateNullEmpty(_CL.User.UserEnvironment.FunctionSetting.JobListFunction.PageButtons.FavouriteButtonName),
                Data = job
            };

            async Task actionSource() => await _pageService.DisplayActionSheet(actionSheetModel);
            actionSource();
        }
    }
}
