/*
 * Code-behind for a job material list page. It binds the supplied JobMaterialListViewModel and
 * runs its refresh command once during construction and again on each refresh gesture.
 */
using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobMaterialListView : ContentPage
    {
        public JobMaterialListView(JobMaterialListViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            // TaskID is set before the page is built, so the materials load at once.
            viewModel.CommandRefreshList.Execute(null);
        }

        public JobMaterialListViewModel ViewModel
        {
            set { this.BindingContext = value; }
        }

        /// <summary>
        /// BindingContext is cast afresh, so a view model swapped in through ViewModel is the one
        /// that gets refreshed.
        /// </summary>
        private void ListItems_Refreshing(object sender, EventArgs e)
        {
            ((JobMaterialListViewModel)BindingContext).CommandRefreshList.Execute(null);
        }
    }
}
