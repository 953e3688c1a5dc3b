using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTime_vNext.Models;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
   public class TaskSearchViewModel : BaseViewModel
   {
      /// <summary>
      /// Taken from GlobalSetting.Instance in the constructor.
      /// </summary>
      string Logger;
      private IPageService _pageService;
      /// <summary>
      /// The dashboard model that edits tasks and shows the search view for this model.
      /// </summary>
      private DashboardViewModel _viewModel;

      private UserTask _SelectedTask;
      private DateTime _TaskSearchDate;
      private ObservableCollection<UserTask> _emptyTasks;
      public ICommand CommandSelectTask;
      public ICommand CommandSearchTask;
      public ICommand CommandDeleteTask;
      public ICommand CommandEditTask;
      /// <summary>
      /// Set-only. A year before 2000 sets the list to a fresh empty collection. Any other date is
      /// stored and that day's tasks are loaded without waiting.
      /// </summary>
      public DateTime TaskSearchDate
      {
         set
         {
            _emptyTasks = new ObservableCollection<UserTask>();
            if (value.Year < 2000)
               Tasks = _emptyTasks;
            else
            {
               // Drops the time of day, so a value at 15:40 looks up from 00:00 of the same day.
               var filter = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
               // Kept with its time. DeleteTask later reloads from its Date part.
               _TaskSearchDate = value;
               LoadTasksForDay(filter);
            }
         }
      }
      private ObservableCollection<UserTask> _Tasks;
      public ObservableCollection<UserTask> Tasks { get { return _Tasks; } private set { SetProperty(ref _Tasks, value); } }

      /// <summary>
      /// The item the menu's pages open on, and the menu entry whose page is shown for it.
      /// </summary>
      public object SelectedPage { get; set; }
      /// <summary>
      /// Set-only. Assigning a menu entry pushes the page it builds for SelectedPage, so
      /// SelectedPage has to be set first.
      /// </summary>
      public PrivateMenuItem SideMenuSelectedItem { set { _pageService.PushAsync(value.TargetPage(SelectedPage)); } }

      /// <summary>
      /// Lets the commands re-read whether they can run.
      /// </summary>
      void RefreshComands()
      {
         // Each command is cast to Command to reach ChangeCanExecute. The typed Command<UserTask>
         // instances derive from it.
         foreach (Command command in new[] { CommandSelectTask, CommandSearchTask, CommandDeleteTask, CommandEditTask })
            command.ChangeCanExecute();
      }

      /// <summary>
      /// CommandSearchTask ignores any command parameter and calls SearchTask with a null sender.
      /// </summary>
      public TaskSearchViewModel(DashboardViewModel viewmodel, IPageService pageService) 
      {
         _viewModel = viewmodel;
         _pageService = pageService;
         Logger = GlobalSetting.Instance.Logger;
         CommandSelectTask = new Command<UserTask>(SelectTask);
         CommandSearchTask = new Xamarin.Forms.Command(() => SearchTask(null, EventArgs.Empty));
         CommandDeleteTask = new Xamarin.Forms.Command<UserTask>(DeleteTask);
         CommandEditTask = new Xamarin.Forms.Command<UserTask>(EditTask);
      }
      /// <summary>
      /// Clears isSelected on the task chosen before, then marks the new one. Assigning
      /// SelectedTask runs OnSelectedTaskChanged, which may open the task's page.
      /// </summary>
      private void SelectTask(UserTask task)
      {
         if (SelectedTask == null)
            SelectedTask = task;
         else SelectedTask.isSelected = false;
         SelectedTask = task;
         SelectedTask.isSelected = true;
      }
      public UserTask SelectedTask
      {
         get
         {
            return _SelectedTask;
         }
         set
         {
            // Choosing the same task again returns here, so its page is not opened a second time.
            if (_SelectedTask == value)
               return;
            _SelectedTask = value;
            OnSelectedTaskChanged(value);
         }
      }
      private void OnSelectedTaskChanged(UserTask vm)
      {
         // A null task or one with an ID of zero or below is stored but opens nothing.
         if (vm != null && vm.ID > 0)
         {
            RefreshComands();
            // Must come before the next line, whose setter builds the page from SelectedPage.
            SelectedPage = SelectedTask;
            // Finds the menu entry by its exact title.
            SideMenuSelectedItem = _pageService.GetPrivateMenuItems().Find(m => m.Title == "Task Info");
         }
      }
      /// <summary>
      /// The caller does not wait; Tasks is replaced only once the query completes.
      /// </summary>
      async void LoadTasksForDay(DateTime filter)
      {
         DynamicDataManagerModel mgr = new DynamicDataManagerModel(Info.BUILD_MODE);
         Tasks = new ObservableCollection<UserTask>(await mgr.GetTasksForDay(filter));
      }
      /// <summary>
      /// Only tasks with a positive ID and a project qualify. The task is deleted only if it has no
      /// worklog times and the user confirms; a task with times only gets an alert.
      /// </summary>
      async void DeleteTask(UserTask vm)
      {
         if (vm.ID > 0 && vm.ProjectId != null)
         {
            // The delete call receives a task carrying only the ID.
            UserTask task = new UserTask() { ID = vm.ID };
            DynamicDataManagerModel mgr = new DynamicDataManagerModel(Info.BUILD_MODE);
            bool hasTimes = await mgr.WorklogTimesExist(vm.ID);
            if (hasTimes == false)
            {
               if (await _pageService.DisplayQuestion("Confirm Delete", "This task has no time entries, are you sure you want to delete this task ?"))
               {
                  if (await mgr.DeleteTask(task))
                  {
                     // Reloads the stored search date's whole day, as the setter's lookup does.
                     Tasks = new ObservableCollection<UserTask>(await mgr.GetTasksForDay(_TaskSearchDate.Date));
                  }
               }
            }
            else {
               await _pageService.DisplayAlert("Selected Task", "This task has time data, it may NOT be deleted.");
            }
         }

      }
      /// <summary>
      /// Fetches the task again by ID and passes it to the dashboard's editor with null for both
      /// other arguments. If the fetch yields no task with a positive ID, nothing happens.
      /// </summary>
      async void EditTask(UserTask vm)
      {
         if (vm.ID > 0 && vm.ProjectId != null)
         {
            UserTask task = await new DynamicDataManagerModel(Info.BUILD_MODE).GetTask(vm.ID);
            if (task != null && task.ID > 0)
            {
               _viewModel.EditTask(task, null, null);
            }
         }

      }
      /// <summary>
      /// Hands off to the dashboard to show the search view.
      /// </summary>
      async void SearchTask(object sender, EventArgs e)
      {
         _viewModel.ViewSearchTask();
      }
   }
}
