using MobileTime_vNext.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskSearchView : ContentPage
    {
        

        public TaskSearchView(TaskSearchViewModel viewModel, IPageService pageService)
        {

        }

        /// <summary>
        /// Write-only: assigning sets the BindingContext for the task search bindings. Setting null
        /// detaches them.
        /// </summary>
        public TaskSearchViewModel ViewModel
        {
            set
            {
                BindingContext = value;
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {

        }

        private void TaskList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void SearchTask_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Raised only when the chosen date differs from the previous one, so picking the same date
        /// again does not fire it.
        /// </summary>
        private void SearchDate_DateSelected(object sender, DateChangedEventArgs e)
        {

        }

        private void EditMenuItem_Clicked(object sender, EventArgs e)
        {

        }

        private void DeleteMenuItem_Clicked(object sender, EventArgs e)
        {

        }

        private void ResetSearchTask_Clicked(object sender, EventArgs e)
        {

        }
    }
}
