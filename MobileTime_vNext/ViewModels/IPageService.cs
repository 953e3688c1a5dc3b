/*
 * Extends the Xamarin.Forms INavigation interface with alerts, yes/no questions, action sheets,
 * modal lookup and pushes by view model type, giving view models one service for prompting and
 * navigating.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MobileTime_vNext.ViewModels
{
    public interface IPageService : INavigation
    {
        Task PopAsync();

        Task PopModalAsync();

        Task<bool> DisplayAlert(string title, string message, string ok, string cancel);

        Task DisplayAlert(string title, string message, string ok);

        Page CurrentPage { get; }
        Task PushNavigationAsync(Page page);
        Task PopNavigationAsync(Page page);
        Task<bool> DisplayQuestion(string title, string message);
        Page GetTopModal();
        /// <summary>
        /// Both arguments are optional; saved, when given, is a handler that receives a
        /// JobListViewDetailModel.
        /// </summary>
        Page NewJobPage(Models.Customer customer = null, System.EventHandler<JobListViewDetailModel> saved = null);
        Task<string> DisplayActionSheet(AlertActionSheetModel sheet);
        /// <summary>
        /// The view model type picks what is pushed and must derive from BaseViewModel; args are
        /// passed on as an untyped array.
        /// </summary>
        Task<TViewModel> PushAsync<TViewModel>(params object[] args) where TViewModel : BaseViewModel;
        Task DisplayAlert(string title, string message);
        System.Collections.Generic.List<PrivateMenuItem> GetPrivateMenuItems();
    }
}
