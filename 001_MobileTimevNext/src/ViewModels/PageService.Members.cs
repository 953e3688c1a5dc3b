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
        static INavigation Nav => Application.Current.MainPage.Navigation;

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

        public Page GetTopModal() => ModalStack.LastOrDefault();
    }
}
