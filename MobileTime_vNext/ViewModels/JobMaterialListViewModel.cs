using MobileTime_vNext.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Loads the materials booked on one task from the server. Set TaskID before running the
    /// refresh command.
    /// </summary>
    public class JobMaterialListViewModel : BaseViewModel
    {
        /// <summary>
        /// Logger file name constant
        /// </summary>
        private string Logger { get; set; } = "JobMaterialListViewModel";

        /// <summary>
        /// Interface that holds methods to operate on the pages associated with this
        /// view model class
        /// </summary>
        private IPageService _pageService;

        /// <summary>
        /// Task ID of the current job
        /// </summary>
        /// <value>The task identifier.</value>
        public int TaskID
        {
            // Write-only. The value is used only when the next refresh runs.
            set
            {
                _taskID = value;
            }
        }

        /// <summary>
        /// Variable to hold the task ID
        /// </summary>
        private int _taskID;

        #region BindableProperties

        /// <summary>
        /// Holds a list of materials
        /// </summary>  
        private ObservableCollection<Material> _MaterialList;
        /// <summary>
        /// Holds a list of materials
        /// </summary>
        public ObservableCollection<Material> MaterialList
        {
            get { return _MaterialList; }
            private set { _MaterialList = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Command to reload the list view with all materials
        /// </summary>
        public ICommand CommandRefreshList;


        #endregion

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="pageService"></param>
        public JobMaterialListViewModel(IPageService pageService)
        {
            this._pageService = pageService;
            // Assiging the commands
            CommandRefreshList = new Command(async () => await RefreshMaterials());
        }

        /// <summary>
        /// A connectivity check runs first so no loader is shown when the request cannot be sent.
        /// </summary>
        private async Task RefreshMaterials()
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

                // Fetch the materials of the task from the server
                List<Material> materials = await Task.Run(() => CommonMethods.GetSelectedTaskMaterialsFromServer(_taskID));

                // Replace the list, also when the task has no materials
                MaterialList = new ObservableCollection<Material>(materials);

                // Hide loader
                HideLoader();
            }
            catch (Exception ex)
            {
                // The loader must also be hidden here, because an exception skips the HideLoader
                // call in the try block.
                HideLoader();
                LogWriter.AppendText(Logger + ": An error occurred while fetching jobs from server. Time: " + DateTime.Now);
                await App.Current.MainPage.DisplayAlert("Error!", "An error occurred. Please try again.\nMessage: Not able to find record", "OK");
            }
        }
    }
}
