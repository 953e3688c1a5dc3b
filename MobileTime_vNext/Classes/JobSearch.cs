using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using Plugin.Geolocator;
using Xamarin.Forms;

namespace MobileTime_vNext
{
    /// <summary>
    /// A job search request: the customer whose jobs are wanted and the filter typed.
    /// </summary>
    public class JobSearchModel
    {
        public string Link { get; set; }
        public string Version { get; set; }
        public int TierId { get; set; }
        public string CustomerName { get; set; }
        public int CustomerNumber { get; set; }
        public string Filter { get; set; }
    }

    public class AlertMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// An action sheet: Button holds the choices; Data travels with the answer.
    /// </summary>
    public class AlertActionSheetModel
    {
        public string Source { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Destruction { get; set; }
        public string Cancel { get; set; }
        public string[] Button { get; set; }
        public string Selected { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// The job search's access to the job store.
    /// </summary>
    public class JobDataAccess
    {
        /// <summary>
        /// The text to search for: a "Field=text" filter gives its text.
        /// </summary>
        public string GetFilter(string filter) => filter.Substring(filter.IndexOf('=') + 1);

        public Task<List<Job>> GetJobsAsync(JobSearchModel request) => DependencyService.Get<IJobStore<Job>>().GetJobsAsync(App.AuthToken, request.CustomerName, "", request.Filter ?? "");

        /// <summary>
        /// The jobs to list: completed ones only when done jobs are shown.
        /// </summary>
        public List<Job> AddChecked(List<Job> jobs, bool showDone) => jobs.Where(j => showDone || j.Completed == 0).ToList();
    }

    /// <summary>
    /// Server calls the job list and the materials page make through the stores.
    /// </summary>
    public static class CommonMethods
    {
        public static Task<List<Customer>> GetCustomerAPIDataFromServer() => DependencyService.Get<ICustomerStore<Customer>>().GetCustomersAsync(App.AuthToken, "");

        public static Task<List<Material>> GetSelectedTaskMaterialsFromServer(int taskId) => DependencyService.Get<IUserTaskStore>().GetMaterialsByTaskAsync(App.AuthToken, taskId);
    }

    /// <summary>
    /// Customers near the device.
    /// </summary>
    public class CustomerManager
    {
        /// <summary>
        /// The customers whose name matches filter, nearest to the device's current position first.
        /// </summary>
        public async Task<List<Customer>> LoadCustomersCurrentLocationAsync(string filter)
        {
            var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
            return await DependencyService.Get<ICustomerStore<Customer>>().GetCustomersAsync(App.AuthToken, filter ?? "", position.Longitude, position.Latitude);
        }
    }

    public static class LogWriter
    {
        public static void AppendText(string text) => Debug.WriteLine(text);
    }

    public static class StopWatchLogging
    {
        public static Stopwatch GetNewStopWatch() => Stopwatch.StartNew();

        public static TimeSpan GetElapstedStopWatch(Stopwatch stopWatch) => stopWatch.Elapsed;
    }
}

namespace MobileTime_vNext.Classes
{
    public class UserItemList
    {
        public Tier Tier { get; } = new Tier();
    }

    public class Tier
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Jobs and customers come from the Mobile Time service.
    /// </summary>
    public class ClientFilter
    {
        public string ImportFilterTableName => App.APPNAME;
    }

    public class ListValues
    {
        public string DefaultValues { get; set; } = "";
    }

    public class JobListFunction
    {
        public string PageNameAlias => "Job";
        public PageButtons PageButtons { get; } = new PageButtons();
    }

    public class PageButtons
    {
        public string FavouriteButtonName { get; set; } = "";
        public string FavouriteMessage { get; set; } = "";
    }

    public class JobSetting
    {
        public DetailPageDisplay DetailPageDisplay { get; } = new DetailPageDisplay();
        public DisplayDoneJob DisplayDoneJob { get; } = new DisplayDoneJob();
    }

    /// <summary>
    /// The job detail page has no done checkbox.
    /// </summary>
    public class DetailPageDisplay
    {
        public bool DisplayDoneCheckbox => false;
    }

    public class DisplayDoneJob
    {
        public string DefaultValue { get; set; } = "False";
    }
}
