/*
 * Code-behind for a task picker page bound to a TaskSearchViewModel and driven by a date picker.
 * Assigning TaskSearchDate starts a search, and construction, the search button, a date pick and
 * reset all assign it. Row selection and the edit and delete actions pass the chosen UserTask to
 * the matching command.
 */
using MobileTime_vNext.Models;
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
            InitializeComponent();
            BindingContext = viewModel;
            // The picker shows today, which DateSelected does not report: load today's tasks now.
            viewModel.TaskSearchDate = SearchDate.Date;
        }

        TaskSearchViewModel viewModel => (TaskSearchViewModel)BindingContext;

        public TaskSearchViewModel ViewModel
        {
            set
            {
                BindingContext = value;
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void TaskList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is UserTask task)
                viewModel.CommandSelectTask.Execute(task);
        }

        private void SearchTask_Clicked(object sender, EventArgs e)
        {
            viewModel.TaskSearchDate = SearchDate.Date;
        }

        private void SearchDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            viewModel.TaskSearchDate = e.NewDate;
        }

        private void EditMenuItem_Clicked(object sender, EventArgs e)
        {
            // The menu item's BindingContext is its row's item, and anything that is not a
            // UserTask reaches the command as null.
            viewModel.CommandEditTask.Execute(((MenuItem)sender).BindingContext as UserTask);
        }

        private void DeleteMenuItem_Clicked(object sender, EventArgs e)
        {
            viewModel.CommandDeleteTask.Execute(((MenuItem)sender).BindingContext as UserTask);
        }

        private void ResetSearchTask_Clicked(object sender, EventArgs e)
        {
            SearchDate.Date = DateTime.Today;
            // Both are set because DateSelected fires only when the date actually changes. The
            // direct assignment reloads today's tasks even when the picker already shows today.
            viewModel.TaskSearchDate = DateTime.Today;
        }
    }
}
