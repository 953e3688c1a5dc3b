/*
 * Backs the page for clocking in to or out of a job: it fills the form from the dashboard, an
 * optional task being edited and the local database, then saves the entry through App. The
 * constructor sets the dates and the customer/job pair. BindForm then overwrites the times and,
 * when a current job and a current task exist, the job details, materials and expense switch.
 * SelectedCustomer and SelectedJob keep CustomerName and JobName in step, and choosing a customer
 * always clears the job. SaveJob checks permissions, may wait for a position, checks that the date
 * is today and then calls SaveJobIn or SaveJobOut, depending on DashboardViewModel.IsClockIn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using MobileTime_vNext.Views;

using MobileTime_vNext.Models;

namespace MobileTime_vNext.ViewModels
{
    public class JobInViewModel : BaseViewModel
    {
        String Logger = "MLkpjI";

        /// <summary>
        /// Set in the constructor and replaceable through the write-only PageService property;
        /// every alert and navigation in this class goes through it.
        /// </summary>
        IPageService _PageService;
        public IPageService PageService { set { _PageService = value; } }

        /// <summary>
        /// Only its IsClockIn flag is read, in SaveJob, to choose between clocking in and clocking
        /// out.
        /// </summary>
        private DashboardViewModel _viewModel;
        /// <summary>
        /// Raised only after a successful clock out, just before the page navigates to a new
        /// MainPage.
        /// </summary>
        public EventHandler UserTaskChange;


        /// <summary>
        /// Written by the SelectedCustomer setter and by OnCustomerSelected; the property has no
        /// getter, so code here reads this field directly.
        /// </summary>
        private Customer _SelectedCustomer;
        private Job _SelectedJob;

        private String _JobName;
        public String JobName
        {
            get { return _JobName; }
            set { SetProperty(ref _JobName, value); }
        }

        private String _CustomerName;
        public String CustomerName
        {
            get { return _CustomerName; }
            set { SetProperty(ref _CustomerName, value); }
        }

        private DateTime _JobStartDate;
        public DateTime JobStartDate
        {
            get { return _JobStartDate; }
            set { SetProperty(ref _JobStartDate, value); }
        }

        private TimeSpan _JobStartTime;
        public TimeSpan JobStartTime
        {
            get { return _JobStartTime; }
            set { SetProperty(ref _JobStartTime, value); }
        }

        private DateTime _JobEndDate;
        public DateTime JobEndDate
        {
            get { return _JobEndDate; }
            set { SetProperty(ref _JobEndDate, value); }
        }

        private TimeSpan _JobEndTime;
        public TimeSpan JobEndTime
        {
            get { return _JobEndTime; }
            set { SetProperty(ref _JobEndTime, value); }
        }

        private String _JobWorkDone;
        public String JobWorkDone
        {
            get { return _JobWorkDone; }
            set { SetProperty(ref _JobWorkDone, value); }
        }

        private String _Materials;
        public String Materials
        {
            get { return _Materials; }
            set { SetProperty(ref _Materials, value); }
        }

        private String _Lunch;
        public String Lunch
        {
            get { return _Lunch; }
            set { SetProperty(ref _Lunch, value); }
        }

        /// <summary>
        /// Turned on in BindForm when the database's timeline percentage is 55 or more.
        /// </summary>
        private Boolean _EnableExpenseAdd;
        public Boolean EnableExpenseAdd
        {
            get { return _EnableExpenseAdd; }
            set { SetProperty(ref _EnableExpenseAdd, value); }
        }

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

        /// <summary>
        /// When true and no job is selected, SaveJob looks up a position before saving; the flag is
        /// also passed on to SaveJobIn and SaveJobOut.
        /// </summary>
        private Boolean _UseCurrentPosition;
        public Boolean UseCurrentPosition
        {
            get { return _UseCurrentPosition; }
            set { SetProperty(ref _UseCurrentPosition, value); }
        }

        private Boolean _ShowClockOutControls;
        public Boolean ShowClockOutControls
        {
            get { return _ShowClockOutControls; }
            set { SetProperty(ref _ShowClockOutControls, value); }
        }

        private Boolean _ShowCurrentPositionControls;
        public Boolean ShowCurrentPositionControls
        {
            get { return _ShowCurrentPositionControls; }
            set { SetProperty(ref _ShowCurrentPositionControls, value); }
        }

        private Boolean _EnableEdit;
        public Boolean EnableEdit
        {
            get { return _EnableEdit; }
            set { SetProperty(ref _EnableEdit, value); }
        }

        /// <summary>
        /// The task being edited, or null for a new entry; in BindForm its times override those of
        /// the current job.
        /// </summary>
        private UserTask _editTask;

        public ICommand CommandSaveJob;
        public ICommand CommandCustomerSearchView;
        public ICommand CommandJobSearchView;
        public ICommand CommandJobExpense;
        public ICommand CommandMaterialListView;

        /// <summary>
        /// The editTask argument may be null; viewModel must not be, since SaveJob reads its
        /// IsClockIn.
        /// </summary>
        public JobInViewModel(DashboardViewModel viewModel, 
            UserTask editTask, 
            IPageService pageService)
        {
            Title = "Job In";

            _viewModel = viewModel;

            _PageService = pageService;

            _editTask = editTask;

            // A negative result from App.IsPastTime both shows the position controls and takes the
            // first-login branch below.
            int daysSinceLastJob = App.IsPastTime(System.TimeSpan.FromDays(1));
            ShowCurrentPositionControls = daysSinceLastJob < 0;

            // First time logging In
            if (daysSinceLastJob < 0 || _editTask != null)
            {
                // Default for a first login or an edit; it is replaced below when the edited task
                // already names a customer.
                UseCurrentPosition = true;

                if (_editTask != null && _editTask.CustomerId > 0)
                {
                    UseCurrentPosition = false;

                    // The customer must be set before the job, because the SelectedCustomer setter
                    // clears SelectedJob.
                    SelectedCustomer = App.Database.GetCustomer(_editTask.CustomerId);

                    Job currentJob = App.Database.GetJob(_editTask.JobId);

                    SelectedJob = currentJob;

                    // The distance is measured from the job's stored coordinates, and
                    // UseCurrentPosition ends true only when it is 1 or more: 0.4 leaves it false,
                    // 2.5 sets it true.
                    double distance = App.GetDistance(currentJob.Latitude, currentJob.Longitude);

                    UseCurrentPosition = distance >= 1;
                }

                JobStartDate = DateTime.Today;
            }
            else
            {
                JobStartDate = DateTime.Today;
            }

            JobEndDate = DateTime.Today;

            // Editing is allowed for a new entry, or for an edited task that has neither a
            // customer nor a job.
            EnableEdit = editTask == null 
                || (editTask.CustomerId == null 
                && editTask.JobId == null);

            // This blanks the name that the SelectedJob setter wrote above, while _SelectedJob
            // stays set; BindForm refills the name only when a current job and a current task are
            // found.
            JobName = "";

            CommandSaveJob = new Command(SaveJob);
            CommandCustomerSearchView = new Command(CustomerSearchView);
            CommandJobSearchView = new Command(JobSearchView);
            CommandJobExpense = new Command(JobExpense);
            CommandMaterialListView = new Command(MaterialListView);
            AreButtonsEnabled = true;


            // BindForm runs last, so its times and job details override the defaults set above.
            BindForm();
        }

        public void BindForm()
        {
            // Replaced further down by the edited task when there is one, so the job details then
            // come from that task's JobId.
            UserTask task = App.Database.GetCurrentTask();

            // logging In
            Job current = App.Database.GetCurrentJob(true);

            // The clock-out controls show only when the database returns both a current job and a
            // current task.
            Boolean hasTask = current != null && task != null;

            ShowClockOutControls = hasTask;

            // The three time blocks run in order, so an edited task's times win over those taken
            // from the current job.
            if (current != null || _editTask != null)
            {

                // This means we are logging in
                if (current != null && current.EndTime == null) { 
                    JobStartTime = current.StartTime.Value.TimeOfDay;
                    JobStartDate = current.StartTime.Value;
                }

                // A current job that has ended gives its end as the default start, so the next job
                // begins where the last one stopped: a job that ended at 12:30 gives a start time
                // of 12:30.
                if (current != null && current.EndTime != null)
                {
                    JobStartTime = current.EndTime.Value.TimeOfDay;
                    JobStartDate = current.EndTime.Value;
                }

                // Both StartTime and EndTime of the edited task are read through .Value, so an
                // edited task needs both set.
                if (_editTask != null)
                {
                    JobStartTime = _editTask.StartTime.Value.TimeOfDay;
                    JobEndTime = _editTask.EndTime.Value.TimeOfDay;

                    JobStartDate = _editTask.StartTime.Value;
                    JobEndDate = _editTask.EndTime.Value;

                    task = _editTask;
                }

                // Job details load only when a current job exists; an edited task with no current
                // job keeps only its times.
                if (current != null && task != null) {

                    Job job = App.Database.GetJob(task.JobId);
                    // An edited task whose job is not stored on this device keeps only its times.
                    if (job == null) return;

                    // A customer chosen earlier, for example in the constructor, is kept; a job
                    // with no CustomerId looks up id 0.
                    if (_SelectedCustomer == null)
                    {
                        this.SelectedCustomer = App.Database.GetCustomer(job.CustomerId ?? 0);
                    }

                    int duration = App.Database.GetTimeLinePercentage();

                    IList<Material> jobMaterials = App.Database.GetJobMaterials(job.ID);

                    // Materials become a comma-joined list of descriptions: Pipe and Tape give
                    // "Pipe,Tape", and no materials give an empty string.
                    if (jobMaterials.Count <= 0)
                    {
                        this.Materials = "";
                    }
                    else
                    {
                        this.Materials = string.Join(",", jobMaterials.Select(jm => jm.DESCRIPTION).ToList());
                    }

                    // Expenses can be added once the timeline percentage reaches 55: 55 or 60
                    // enable it, 54 does not.
                    this.EnableExpenseAdd = duration >= 55;                    

                    if (this._SelectedCustomer != null)
                        this.CustomerName = this._SelectedCustomer.Name;

                    // JobName is set here and then again by the SelectedJob setter, from the same
                    // ShortDescription.
                    this.JobName = job.ShortDescription;
                    this.SelectedJob = job;
                }
            }
        }

        /// <summary>
        /// Write-only; a non-null customer clears the selected job and its name, so a job must be
        /// chosen after its customer.
        /// </summary>
        public Customer SelectedCustomer
        {
            set {

                // Clearing the customer blanks both names but leaves _SelectedJob as it was.
                if (value == null)
                {
                    _SelectedCustomer = null;

                    JobName = "";
                    CustomerName = "";
                }
                else
                {
                    _SelectedCustomer = value;

                    SelectedJob = null;
                    CustomerName = _SelectedCustomer.Name;
                }
            }
        }

        public Job SelectedJob
        {
            get { return _SelectedJob; }
            set
            {

                if (value == null)
                {
                    _SelectedJob = null;

                    JobName = "";
                }
                else
                {
                    // JobName always mirrors the job's ShortDescription, so the form shows the job
                    // that SaveJob will send.
                    _SelectedJob = value;

                    JobName = _SelectedJob.ShortDescription;
                }
            }
        }

        /// <summary>
        /// Runs from CommandSaveJob; as an async void method it reports failures only through the
        /// catch below and the alerts.
        /// </summary>
        private async void SaveJob()
        {
            // Read before any await, so SaveJobOut gets the task that was current when Save was
            // pressed.
            UserTask userTask = App.Database.GetCurrentTask();

            AreButtonsEnabled = false;
            IsLoading = true;

            // Keeps its default coordinates unless the position branch below fills them, so a save
            // with a selected job, or with UseCurrentPosition off, passes the default values.
            Position location = new Position();

            // Any positive count of missing permissions closes the page without saving.
            int missingPermissions = await App.CheckPermissions();

            if (missingPermissions > 0) {
                IsLoading = false;
                AreButtonsEnabled = false;

                await _PageService.PopAsync();

                return;
            } else if (_UseCurrentPosition && _SelectedJob == null) {

                // Reached only for a current-position save with no job chosen.
                this.Title = "Saving Job";

                IGPSNotification notification = DependencyService.Get<IGPSNotification>();

                notification.TurnOnNotification();

                // A sync is raced against a 10-second delay while the GPS notification is on; if
                // the sync finishes first, the coordinates are read from App.Latitude and
                // App.Longitude.
                Task syncRequest = App.DataManager.StartSync(true);

                Task timeout = Task.Delay(TimeSpan.FromSeconds(10));

                Task firstToFinish = await Task.WhenAny(syncRequest, timeout);

                notification.TurnOffNotification();

                if (firstToFinish == timeout)
                {
                    // On timeout the save stops with an alert, unless the customer name is exactly
                    // "fakelocation"; in that case the geolocator is asked directly, with its own
                    // 10-second limit.
                    if (_CustomerName != "fakelocation")
                    {
                        await _PageService.DisplayAlert("Can't Find your Location", "Please check connectivity of GPS", "Ok");
                    
                        IsLoading = false;
                        AreButtonsEnabled = true;

                        return;
                    }

                    try { location = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10)); }
                    catch (Exception) { await _PageService.DisplayAlert("Can't Find your Location", "Please check connectivity of GPS", "Ok"); IsLoading = false; AreButtonsEnabled = true; return; }

                } else {
                    location.Latitude = App.Latitude;
                    location.Longitude = App.Longitude;
                }
            }

            try
            {
                // Lunch counts only when the field is exactly "Yes"; the default duration string
                // is parsed as a TimeSpan, so "00:30" gives 30 and "01:00" gives 60, and a string
                // that fails to parse lands in the catch below.
                int lunchMinutes = 0;

                if (this._Lunch == "Yes")
                {
                    lunchMinutes = (int)TimeSpan.Parse(App.DefaultLaunchDuration).TotalMinutes;
                }

                if (_viewModel.IsClockIn)
                {
                    // This means you need to clock in
                    DateTime startDateTime = new DateTime(_JobStartDate.Year, _JobStartDate.Month, _JobStartDate.Day, _JobStartTime.Hours, _JobStartTime.Minutes, _JobStartTime.Seconds);

                    // The date comes from JobStartDate and the time of day from JobStartTime,
                    // keeping seconds and dropping milliseconds: today's date with 08:15 gives
                    // today at 08:15:00. A clock in is refused unless that date is today.
                    if (startDateTime.Date != DateTime.Today)
                    {
                        IsLoading = false;
                        AreButtonsEnabled = true;

                        await _PageService.DisplayAlert("Incorrect Clock in", "Please check Start Date/Time to clock in.", "Ok");

                    } else if (_SelectedCustomer == null) {

                        IsLoading = false;
                        AreButtonsEnabled = true;

                        await _PageService.DisplayAlert("Incorrect Clock in", "Please enter Customer/Location Title.", "Ok");

                    } else { 
                        // The job may be null here, but the check above requires a customer; the
                        // sync and the pop run only after the save completes.
                        await App.SaveJobIn(
                            location.Latitude, 
                            location.Longitude, 
                            _SelectedCustomer, 
                            _SelectedJob, 
                            _JobStartTime,
                            _JobStartDate, 
                            _JobName,
                            lunchMinutes,
                            _UseCurrentPosition);

                    await App.DataManager.StartSync(true);

                    await _PageService.PopAsync();
                    }
                }
                else
                {
                    // Built the same way from JobEndDate and JobEndTime; a clock out is accepted
                    // only for today's date.
                    DateTime endDateTime = new DateTime(_JobEndDate.Year, _JobEndDate.Month, _JobEndDate.Day, _JobEndTime.Hours, _JobEndTime.Minutes, _JobEndTime.Seconds);
                    if (endDateTime.Date != DateTime.Today)
                    {
                        IsLoading = false;
                        AreButtonsEnabled = true;

                        await _PageService.DisplayAlert("Incorrect Clock Out", "Please check End Date/Time to clock out.", "Ok");

                    }
                    else
                    {

                        // The boolean from SaveJobOut decides the path: true syncs, raises
                        // UserTaskChange and returns to a new MainPage; false only re-enables the
                        // buttons, and the finally clears IsLoading.
                        if (await App.SaveJobOut(
                            location.Latitude,
                            location.Longitude,
                            _SelectedCustomer,
                            userTask,
                            _JobEndTime,
                            _JobEndDate,
                            _JobWorkDone,
                            _Lunch,
                            lunchMinutes,
                            _UseCurrentPosition))
                        {

                            await App.DataManager.StartSync(true);

                            UserTaskChange?.Invoke(this, null);

                            await _PageService.PopNavigationAsync(new MainPage());

                            Trace.WriteLine("End user task (SaveJobIn): Latitude: " + location.Latitude + ", Longitude: " + location.Longitude + ", CustomerId: " + _SelectedCustomer?.NameID + ", JobId: " + _SelectedJob?.ID);
                        }
                        else
                        {
                            AreButtonsEnabled = true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the try, whether from parsing, saving, syncing or navigation,
                // re-enables the form and shows its message.
                IsLoading = false;
                AreButtonsEnabled = true;

                await _PageService.DisplayAlert("Saving Job Error", e.Message, "Ok");

                Debug.WriteLine("Error saving job. " + e.Message);
            }
            finally {
                // Runs on every path inside the try; the early returns above the try clear
                // IsLoading themselves.
                this.IsLoading = false;
            }
        }


        private async void CustomerSearchView()
        {
            // The handler is attached before the page is pushed, so a pick made there reaches
            // OnCustomerSelected.
            var customerSearch = new CustomerSearchViewModel(_PageService);
            customerSearch.CustomerSelected += OnCustomerSelected;
            await _PageService.PushNavigationAsync(new CustomerSearchView(customerSearch, _PageService));
        }

        private async void JobSearchView()
        {
            // Job search is limited to the selected customer, so one must be chosen first.
            if (_SelectedCustomer == null)
            {
                await _PageService.DisplayAlert("Alert", "Please select Customer/Location Title", "OK");
                return;
            }

            var jobSearch = new JobsSearchViewModel(_SelectedCustomer, _PageService);
            jobSearch.JobSelected += OnJobSelected;
            await _PageService.PushNavigationAsync(new JobSearchView(jobSearch, _PageService));
        }

        private async void JobExpense()
        {
            // The expense page gets the selected job, which may be null, and the current task's
            // TaskID, or 0 when there is no current task.
            await _PageService.PushNavigationAsync(new ExpenseView(new ExpenseViewModel(_PageService) { SelectedJob = _SelectedJob, TaskId = App.Database.GetCurrentTask()?.TaskID ?? 0 }));
        }

        private async void MaterialListView()
        {
            // Uses the edited task's ID first, then the current task's TaskID, then 0.
            await _PageService.PushNavigationAsync(new JobMaterialListView(new JobMaterialListViewModel(_PageService) { TaskID = _editTask?.ID ?? App.Database.GetCurrentTask()?.TaskID ?? 0 }));
        }
        private void OnCustomerSelected(Object source, Customer customer)
        {
            // Sets the field directly and then clears the job, the same effect as the
            // SelectedCustomer setter for a non-null value; customer must not be null, since its
            // Name is read.
            _SelectedCustomer = customer;
            SelectedJob = null;
            CustomerName = customer.Name;
        }

        private void OnJobSelected(Object source, Job job)
        {
            this.SelectedJob = job;
        }

        public void Logout()
        {
            App.SignOut();
        }

        private void OnSortDateFiltersSaved(object source, EventArgs arg)
        {
        }
    }

}
