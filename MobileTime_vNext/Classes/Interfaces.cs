using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace MobileTime_vNext
{
    /// <summary>
    /// Shows a local notification; each platform registers its own.
    /// </summary>
    public interface INotificationManager
    {
        Task ScheduleNotification(string title, string message, int id);
    }

    /// <summary>
    /// Brings the app's local state in step with the server.
    /// </summary>
    public interface ISyncManager
    {
        Task StartSync(bool force);
    }

    /// <summary>
    /// The platform assembly that holds the embedded resources.
    /// </summary>
    public interface IAssemblyResourceReader
    {
        Assembly Assembly { get; }
    }

    public static class Utility
    {
        public static byte[] ReadAllStreamBytes(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// Text of the notification shown when the worker becomes available.
    /// </summary>
    public static class NotificationCenterHandler
    {
        public const string NotificationTitle = "Mobile Time";
        public const string NotificationMessage = "Your status is now Available";
        public const int NotificationID = 1;
    }
}

