/*
 * Forwards page insertion and removal to the navigation stack of the application's current main
 * page, so both calls act on whatever MainPage is when they run.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.ViewModels;
using MobileTime_vNext.Views;
using Xamarin.Forms;


namespace MobileTime_vNext.ViewModels
{
    public partial class PageService : IPageService, INavigation
    {
        public void InsertPageBefore(Page page, Page before)
        {
            Application.Current.MainPage.Navigation.InsertPageBefore(page, before);
        }

        public void RemovePage(Page page)
        {
            Application.Current.MainPage.Navigation.RemovePage(page);
        }
    }
}
