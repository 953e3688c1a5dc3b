/*
 * Code-behind for the dashboard page, which creates its DashboardViewModel over a new PageService
 * and maps each button to one view model command, except logout, which calls App.SignOut directly.
 * The constructor stores the page in a static field, and SendDebugLoggs sends the DM element's
 * text to the trace log through the logging store resolved from DependencyService.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTime_vNext.ViewModels;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using Xamarin.Forms.PlatformConfiguration;
using System.Threading.Tasks;
using MobileTime_vNext.Services;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentPage, INotifyPropertyChanged
    {
        DashboardViewModel viewModel;

        /// <summary>
        /// The dashboard last created; its view model sends the debug log through it.
        /// </summary>
        public static DashboardView _self;

        public DashboardView()
        {
            InitializeComponent();

            BindingContext = viewModel = new DashboardViewModel(new PageService());
            // Each new dashboard overwrites the field, which keeps the last page referenced until
            // then.
            _self = this;
        }

        /// <summary>
        /// Sends the debug log (DM) to the server's trace log.
        /// </summary>
        public Task SendDebugLoggs() => DependencyService.Get<ILoggingStore>().WriteTraceAsync("Debug", "DM", DM.Text);

        public DashboardViewModel ViewModel
        {
            set
            {

                viewModel = value;
                BindingContext = value;
            }
        }

        private void OnJobListView_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandViewJobList.Execute(null);
        }

        private void UserStatus_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandUserStatusChange.Execute(null);
        }

        private void JobStatus_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandViewJobInView.Execute(null);
        }

        private void MileageLog_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandViewVehicelMileage.Execute(null);
        }

        private void TaskSearch_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandViewTaskSearch.Execute(null);
        }

        private void WriteLog_Clicked(object sender, EventArgs e)
        {
            // Log writing goes through the view model command rather than calling SendDebugLoggs
            // here.
            viewModel.CommandWriteLoggs.Execute(null);

        }

        private void CallStatus_Clicked(object sender, EventArgs e)
        {
            viewModel.OnCallStatusCommand.Execute(null);
        }

        private void OnLogout_Clicked(object sender, EventArgs e)
        {
            App.SignOut();
        }
    }
}
