using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Every member forwards to the navigation and alerts of the current MainPage.
    /// </summary>
    public partial class PageService
    {
        /// <summary>
        /// MainPage's navigation, or that of the modal NavigationPage on top of it (pages pushed
        /// under a modal page would not show).
        /// </summary>
        static INavigation Nav => ((Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() as NavigationPage) ?? Application.Current.MainPage).Navigation;

        public IReadOnlyList<Page> NavigationStack => Nav.NavigationStack;
        public IReadOnlyList<Page> ModalStack => Nav.ModalStack;

        /// <summary>
        /// The page on top of the navigation stack.
        /// </summary>
        public Page CurrentPage => NavigationStack.LastOrDefault() ?? Application.Current.MainPage;

        public Task PushAsync(Page page) => Nav.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Nav.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => Nav.PushModalAsync(page);
        public Task PushModalAsync(Page page, bool animated) => Nav.PushModalAsync(page, animated);
        public Task PopAsync() => Nav.PopAsync();
        Task<Page> INavigation.PopAsync() => Nav.PopAsync();
        public Task<Page> PopAsync(bool animated) => Nav.PopAsync(animated);
        public Task PopModalAsync() => Nav.PopModalAsync();
        Task<Page> INavigation.PopModalAsync() => Nav.PopModalAsync();
        public Task<Page> PopModalAsync(bool animated) => Nav.PopModalAsync(animated);
        public Task PopToRootAsync() => Nav.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Nav.PopToRootAsync(animated);

        public Task PushNavigationAsync(Page page) => Nav.PushAsync(page);

        /// <summary>
        /// Goes back to the root of the navigation stack, where the given page stands.
        /// </summary>
        public Task PopNavigationAsync(Page page) => Nav.PopToRootAsync();

        public Task<bool> DisplayAlert(string title, string message, string ok, string cancel) => Application.Current.MainPage.DisplayAlert(title, message, ok, cancel);
        public Task DisplayAlert(string title, string message, string ok) => Application.Current.MainPage.DisplayAlert(title, message, ok);

        /// <summary>
        /// Asks a yes/no question; true for yes.
        /// </summary>
        public Task<bool> DisplayQuestion(string title, string message) => DisplayAlert(title, message, "Yes", "No");

        public Task DisplayAlert(string title, string message) => DisplayAlert(title, message, "OK");

        /// <summary>
        /// The signed-in user's menu: "Task Info" shows the materials of the task selected.
        /// </summary>
        public List<PrivateMenuItem> GetPrivateMenuItems() => new List<PrivateMenuItem>
        {
            new PrivateMenuItem { Title = "Task Info", TargetPage = task => new Views.JobMaterialListView(new JobMaterialListViewModel(this) { TaskID = ((Models.UserTask)task).ID }) }
        };

        public Page GetTopModal() => ModalStack.LastOrDefault();

        /// <summary>
        /// The page that creates a job, for the customer given if any; saved hears of the new job.
        /// </summary>
        public Page NewJobPage(Models.Customer customer = null, System.EventHandler<JobListViewDetailModel> saved = null)
        {
            var job = new JobListViewDetailModel(this);
            if (customer != null)
                job.SelectedCustomer = customer;
            job.JobListViewSaved += saved;
            return new Views.JobListViewDetail(job);
        }

        /// <summary>
        /// Shows the sheet's buttons; the answer is the button chosen.
        /// </summary>
        public Task<string> DisplayActionSheet(AlertActionSheetModel sheet) => Application.Current.MainPage.DisplayActionSheet(sheet.Title, sheet.Cancel, sheet.Destruction, sheet.Button);

        /// <summary>
        /// Builds the view model from the arguments and this page service, pushes the view that
        /// takes it (with this page service when the view asks for one) and returns the view model.
        /// </summary>
        public async Task<TViewModel> PushAsync<TViewModel>(params object[] args) where TViewModel : BaseViewModel
        {
            var viewModel = (TViewModel)Activator.CreateInstance(typeof(TViewModel), args.Append(this).ToArray());
            var view = typeof(TViewModel).Assembly.GetTypes().SelectMany(t => t.GetConstructors()).First(c => typeof(Page).IsAssignableFrom(c.DeclaringType) && c.GetParameters().FirstOrDefault()?.ParameterType == typeof(TViewModel));
            await PushAsync((Page)view.Invoke(view.GetParameters().Length == 1 ? new object[] { viewModel } : new object[] { viewModel, this }));
            return viewModel;
        }
    }
}
