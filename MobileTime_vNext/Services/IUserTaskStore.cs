namespace MobileTime_vNext.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Models;

    /*
     Interface for the tasks filed by users
    */
    public interface IUserTaskStore
    {
        /*
         Returns a collection of UserTask objects based on the search criteria
        */
        Task<List<UserTask>> SearchTasksAsync(string AuthToken, DateTime SearchDate);

        /*
         Deletes an arbitrary task from their list
        */
        Task<bool> DeleteTasksAsync(string AuthToken, int ID);

        /*
         Creates a new UserTask object for the currently signed in user
        */
        Task<int> CreateTaskAsync(string AuthToken, Int64 ProjectID, string Description);

        /*
         Returns a list of materials associated with a task, for expense recording
        */
        Task<List<Material>> GetMaterialsByTaskAsync(string AuthToken, int TaskID);
    }
}
