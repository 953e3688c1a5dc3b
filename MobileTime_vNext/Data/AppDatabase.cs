using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MobileTime_vNext.Models;
using SQLite;

namespace MobileTime_vNext.Data
{
    /// <summary>
    /// The app's local database: what the worker's jobs, tasks, mileage and contacts left on the
    /// phone. One sqlite file in the app's data folder.
    /// </summary>
    public class AppDatabase
    {
        readonly SQLiteConnection db;

        public AppDatabase(string path)
        {
            db = new SQLiteConnection(path);
            db.CreateTable<Contact>();
            db.CreateTable<Customer>();
            db.CreateTable<Job>(CreateFlags.ImplicitPK);
            db.CreateTable<UserTask>(CreateFlags.ImplicitPK);
            db.CreateTable<Material>();
            db.CreateTable<Vehicle>();
        }

        /// <summary>
        /// Empties every table (sqlite-net also maps types it only reads, such as ColumnInfo).
        /// </summary>
        public void DeleteAll()
        {
            var tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
            foreach (var map in db.TableMappings.Where(m => tables.Contains(m.TableName)).ToList())
                db.DeleteAll(map);
        }

        /// <summary>
        /// The dashboard's job status: "In Job" while a task is clocked in, else "N/A".
        /// </summary>
        public string GetJobStatus() => GetCurrentTask() != null ? "In Job" : "N/A";

        public string GetJobId() => GetCurrentTask()?.JobId?.ToString() ?? "N/A";

        /// <summary>
        /// The worker's status as the last status sync saw it.
        /// </summary>
        public string GetStatus() => ((Status)App.UserStatus.WorkStatus).ToString();

        /// <summary>
        /// The call status: the worker's own status in the colleagues' availability list
        /// (e.g. "On Call"), "N/A" when the worker is not in it.
        /// </summary>
        public string GetCallStatus() => GetCurContact()?.Status ?? "N/A";

        /// <summary>
        /// The mileage line: the vehicle the worker has in use, with its last odometer reading,
        /// from the vehicles the mileage page keeps; "N/A" when none.
        /// </summary>
        public string GetMileage()
        {
            string user = App.UserName;
            Vehicle mine = db.Table<Vehicle>().Where(v => v.User == user).FirstOrDefault();
            return mine == null ? "N/A" : mine.Description + " " + mine.Odometer;
        }

        public Task<List<Contact>> GetContactsAsync() => Task.FromResult(db.Table<Contact>().ToList());

        public Task<Contact> GetCurContactAsync() => Task.FromResult(GetCurContact());

        /// <summary>
        /// The worker's own entry among the contacts, found by the name the status sync gave.
        /// </summary>
        Contact GetCurContact()
        {
            string name = App.UserStatus.Name;
            return string.IsNullOrEmpty(name) ? null : db.Table<Contact>().Where(c => c.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Keeps a vehicle the user may take on the phone (replacing the one with its ID).
        /// </summary>
        public void SaveVehicle(Vehicle vehicle) => db.InsertOrReplace(vehicle);

        /// <summary>
        /// Replaces the contact table with the colleagues' availability list just loaded.
        /// </summary>
        public Task SaveContactsAsync(List<Contact> contacts)
        {
            db.RunInTransaction(() =>
            {
                db.DeleteAll<Contact>();
                db.InsertAll(contacts ?? new List<Contact>());
            });
            return Task.CompletedTask;
        }

        // Clock-in / clock-out: the customers and jobs worked on, the current task, the job's materials.

        public Customer GetCustomer(int? id) => db.Table<Customer>().Where(c => c.NameID == id).FirstOrDefault();

        public Job GetJob(int? id) => db.Table<Job>().Where(j => j.ID == id).FirstOrDefault();

        /// <summary>
        /// The task clocked in on this device, null when none is.
        /// </summary>
        public UserTask GetCurrentTask() => db.Table<UserTask>().FirstOrDefault();

        /// <summary>
        /// The job of the current task; without one, the job clocked out last when includeEnded.
        /// </summary>
        public Job GetCurrentJob(bool includeEnded)
        {
            UserTask task = GetCurrentTask();
            if (task != null)
                return GetJob(task.JobId);
            return includeEnded ? db.Table<Job>().Where(j => j.EndTime != null).OrderByDescending(j => j.EndTime).FirstOrDefault() : null;
        }

        /// <summary>
        /// How long the current task has run, in minutes (0 without one).
        /// </summary>
        public int GetTimeLinePercentage()
        {
            UserTask task = GetCurrentTask();
            return task?.StartTime == null ? 0 : (int)(System.DateTime.Now - task.StartTime.Value).TotalMinutes;
        }

        public IList<Material> GetJobMaterials(int jobId) => db.Table<Material>().Where(m => m.JobId == jobId).ToList();

        /// <summary>
        /// Keeps the job (replacing the one with its ID) and returns it.
        /// </summary>
        public Job SaveJob(Job job)
        {
            db.InsertOrReplace(job);
            return job;
        }

        public void SaveCustomer(Customer customer)
        {
            db.Execute("DELETE FROM Customer WHERE NameID = ?", customer.NameID);
            db.Insert(customer);
        }

        public void SaveJobMaterials(int jobId, IEnumerable<Material> materials)
        {
            db.Execute("DELETE FROM Material WHERE JobId = ?", jobId);
            foreach (Material material in materials)
            {
                material.JobId = jobId;
                db.Insert(material);
            }
        }

        /// <summary>
        /// Makes the task the one clocked in.
        /// </summary>
        public void SaveCurrentTask(UserTask task)
        {
            db.DeleteAll<UserTask>();
            db.Insert(task);
        }

        /// <summary>
        /// Clocks the current task out: its job ends at end and no task is current any more.
        /// </summary>
        public void EndCurrentTask(System.DateTime end)
        {
            Job job = GetCurrentJob(false);
            if (job != null)
            {
                job.EndTime = end;
                db.Update(job);
            }
            db.DeleteAll<UserTask>();
        }
    }
}
