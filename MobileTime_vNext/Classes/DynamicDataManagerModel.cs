using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using Xamarin.Forms;

namespace MobileTime_vNext
{
    /// <summary>
    /// The task search's data, from the time service: a day's tasks, one task of the day last
    /// listed, whether time was punched on it, and deleting it.
    /// </summary>
    public class DynamicDataManagerModel
    {
        static DateTime _ListedDay = DateTime.Today;

        IUserTaskStore Store => DependencyService.Get<IUserTaskStore>();

        public DynamicDataManagerModel(string buildMode)
        {
            BuildMode = buildMode;
        }

        public string BuildMode { get; }

        public async Task<List<UserTask>> GetTasksForDay(DateTime day)
        {
            _ListedDay = day;
            return await Store.SearchTasksAsync(App.AuthToken, day) ?? new List<UserTask>();
        }

        /// <summary>
        /// The task as the server has it now, among the tasks of the day last listed; null when
        /// it is no longer there.
        /// </summary>
        public async Task<UserTask> GetTask(int id)
        {
            return (await Store.SearchTasksAsync(App.AuthToken, _ListedDay))?.Find(t => t.ID == id);
        }

        /// <summary>
        /// True when a time card was punched on the task: one on the listed day, or any at all
        /// (LastBegin is the latest card's start; the server sends a 1900 date when there is none).
        /// </summary>
        public async Task<bool> WorklogTimesExist(int id)
        {
            UserTask task = await GetTask(id);
            return task != null && (task.TimeCardID > 0 || task.LastBegin.Year > 1900);
        }

        public Task<bool> DeleteTask(UserTask task)
        {
            return Store.DeleteTasksAsync(App.AuthToken, task.ID);
        }
    }
}
